// Stand-in for the host application's analytics API: not the real product.
using Maps.Plugins.Interfaces;

namespace Maps.Plugins.Interfaces.Services.AnalyticsService
{
    /// <summary>
    /// A plug-in (a microscope) that consumes analytics: it tells its imaging settings.
    /// </summary>
    public interface IAnalyticsConsumer
    {
        IAnalyticsConsumerImagingSettings GetCurrentImagingSettings();

        IAnalyticsConsumerImagingSettings GetImagingSettingsForTileLayer(ITileLayer tileLayer);

        IAnalyticsConsumerImagingSettings LoadImagingSettings(string path);
    }
}
