// Stand-in for the host application's analytics API: not the real product.
using System;
using System.Collections.Generic;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services.AnalyticsService;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset;

namespace Maps.Plugins.Services.AnalyticsService
{
    /// <summary>
    /// The stand-in host's analytics service: it holds the provider a plug-in sets, and the
    /// analytics consumers that (microscope) plug-ins register.
    /// </summary>
    public class HostAnalyticsService : IAnalyticsService
    {
        private readonly Dictionary<Guid, IAnalyticsConsumer> consumers = new Dictionary<Guid, IAnalyticsConsumer>();

        public IAnalyticsProvider Current { get; private set; }

        public bool IsAvailable => Current != null && Current.IsAvailable;

        public event EventHandler AnalyticsProviderChanged;

        public void SetAnalyticsProvider(IAnalyticsProvider analyticsProvider)
        {
            Current = analyticsProvider;
            AnalyticsProviderChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Registers the analytics consumer of the plug-in with this id.</summary>
        public void AddAnalyticsConsumer(Guid pluginGuid, IAnalyticsConsumer consumer)
        {
            consumers[pluginGuid] = consumer;
        }

        public IAnalyticsConsumer GetAnalyticsConsumer(Guid pluginGuid)
        {
            return consumers.TryGetValue(pluginGuid, out var consumer) ? consumer : null;
        }

        public bool AnalyticsAvailableForLayer(ITileLayer tileLayer)
        {
            return IsAvailable && tileLayer != null && consumers.ContainsKey(tileLayer.PluginGuid);
        }

        public void UpdateTileLayer(ITileLayer tileLayer, IAnalyticsSetupResult setupResult)
        {
            if (setupResult.ResolutionWidth.HasValue)
            {
                tileLayer.TilePixelWidth = setupResult.ResolutionWidth.Value;
            }

            if (setupResult.ResolutionHeight.HasValue)
            {
                tileLayer.TilePixelHeight = setupResult.ResolutionHeight.Value;
            }
        }
    }
}
