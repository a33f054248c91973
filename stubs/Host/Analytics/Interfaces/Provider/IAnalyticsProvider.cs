// Stand-in for the host application's analytics API: not the real product.
using System;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.TileLayer.LayerData;

namespace Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider
{
    /// <summary>
    /// An analytics provider that a plug-in sets on the host's analytics service.
    /// </summary>
    public interface IAnalyticsProvider
    {
        bool IsAvailable { get; }

        bool IntegratedAcquistionSupported { get; }

        IAnalyticsProviderService ProviderService { get; }

        string SelectedAspectRatio { get; }

        event EventHandler SelectedAspectRatioChanged;

        event EventHandler ProviderChanged;

        /// <summary>Raised when <see cref="GetHealthStatus"/> may answer differently.</summary>
        event EventHandler StatusChanged;

        AnalyticsHealthStatus GetHealthStatus();

        IAnalyticsDataset GetDataset(ILayer layer, IConfigurationProvider configurationProvider);

        IAnalyticsLayerData GetLayerData(ILayer layer);
    }
}
