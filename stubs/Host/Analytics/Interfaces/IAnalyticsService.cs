// Stand-in for the host application's analytics API: not the real product.
using System;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset;

namespace Maps.Plugins.Interfaces.Services.AnalyticsService
{
    /// <summary>
    /// The host's analytics service: holds the analytics provider a plug-in sets on it.
    /// </summary>
    public interface IAnalyticsService
    {
        /// <summary>The provider set last, or null.</summary>
        IAnalyticsProvider Current { get; }

        /// <summary>True when a provider is set and it is available.</summary>
        bool IsAvailable { get; }

        event EventHandler AnalyticsProviderChanged;

        void SetAnalyticsProvider(IAnalyticsProvider analyticsProvider);

        /// <summary>True when analytics is available and the plug-in that owns the layer consumes it.</summary>
        bool AnalyticsAvailableForLayer(ITileLayer tileLayer);

        /// <summary>The analytics consumer registered by the plug-in with this id, or null.</summary>
        IAnalyticsConsumer GetAnalyticsConsumer(Guid pluginGuid);

        /// <summary>Applies a setup result (tile resolution) to a tile layer.</summary>
        void UpdateTileLayer(ITileLayer tileLayer, IAnalyticsSetupResult setupResult);
    }
}
