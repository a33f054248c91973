// Stand-in for the host application's analytics API: not the real product.
using System;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset;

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

        IAnalyticsDataset GetDataset(ILayer layer, IConfigurationProvider configurationProvider);
    }
}
