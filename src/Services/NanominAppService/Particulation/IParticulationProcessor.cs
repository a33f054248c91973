/*
 * Starts particulation processing for a given tile layer.
 */
using Maps.Plugins.Interfaces;

namespace Maps.Analytics.Plugin.Services.NanominAppService.Particulation
{
    public interface IParticulationProcessor
    {
        void StartParticulation(ITileLayer layer);
    }
}
