// Stand-in for the host application's analytics API: not the real product.
using Maps.Common.Services;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.AnalyticsService;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset;

namespace Maps.Plugins.Services.AnalyticsService
{
    /// <summary>
    /// The host's analytics helpers on layers.
    /// </summary>
    public static class AnalyticsLayerExtensions
    {
        /// <summary>
        /// The dataset that the current analytics provider keeps for the layer, or null when no
        /// provider is set. Without a configuration provider, the host's current one is used.
        /// </summary>
        public static IAnalyticsDataset GetAnalyticsDataset(this ILayer layer, IConfigurationProvider configurationProvider = null)
        {
            var provider = MapsServices.GetService<IAnalyticsService>()?.Current;
            if (provider == null)
            {
                return null;
            }

            return provider.GetDataset(layer, configurationProvider ?? MapsServices.GetService<IConfigurationProvider>());
        }
    }
}
