/*
 * Resolves where a tile layer's data is stored, given the layer and the project's configuration
 * provider.
 */
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.TileLayer.LayerData;

namespace Maps.Analytics.Plugin.Services.AnalyticsDatasetStorageService
{
    public interface IAnalyticsDatasetStorageService
    {
        string GetDataLocationForTileLayer(ITileLayer tileLayer, IConfigurationProvider projectConfigurationProvider);
    }
}
