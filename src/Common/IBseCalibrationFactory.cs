/*
 * Supplies new BseCalibration objects through a single Create method.
 */
using Maps.Plugins.Interfaces.Services.AnalyticsService;

namespace Maps.Analytics.Plugin.Common
{
    public interface IBseCalibrationFactory
    {
        BseCalibration Create();
    }
}
