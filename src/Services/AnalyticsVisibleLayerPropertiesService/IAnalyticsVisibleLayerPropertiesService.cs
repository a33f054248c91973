/*
 * Supplies analytics properties for multi-channel visible layers, both for the layer as a whole
 * and per channel by Guid. Each lookup has a Try form that returns a bool and hands the result
 * back as an out value. The service also carries properties over when a layer is exported to
 * another project, copies them from one layer to another, and raises PropertiesCreated.
 */
using System;
using Maps.Analytics.Plugin.Services.ConfigurationService;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.VisibleLayerData;

namespace Maps.Analytics.Plugin.Services.AnalyticsVisibleLayerPropertiesService
{
    public interface IAnalyticsVisibleLayerPropertiesService
    {
        IAnalyticsVisibleLayerProperties GetVisibleLayerProperties(IMultiChannelVisibleLayer visibleLayer);

        bool TryGetVisibleLayerProperties(IMultiChannelVisibleLayer visibleLayer, out IAnalyticsVisibleLayerProperties result);

        IAnalyticsChannelProperties GetChannelProperties(IMultiChannelVisibleLayer visibleLayer, Guid channelGuid);

        bool TryGetChannelProperties(IMultiChannelVisibleLayer visibleLayer, Guid channelGuid, out IAnalyticsChannelProperties result);

        event EventHandler<PropertiesCreatedEventArgs> PropertiesCreated;

        void OnExportLayer(IMultiChannelVisibleLayer sourceVisibleLayer, IMultiChannelVisibleLayer targetVisibleLayer, IConfigurationProvider targetProjectConfigurationProvider);

        IAnalyticsVisibleLayerProperties CopyAnalyticsProperties(IMultiChannelVisibleLayer sourceTileLayer, IMultiChannelVisibleLayer targetTileLayer);
    }
}
