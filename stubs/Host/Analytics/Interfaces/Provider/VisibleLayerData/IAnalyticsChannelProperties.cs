// Stand-in for the host application's analytics API: not the real product.
using System;
using Maps.Common.Services;

namespace Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.VisibleLayerData
{
    /// <summary>
    /// Analytics properties of one channel: its element and its channel group.
    /// </summary>
    public interface IAnalyticsChannelProperties
    {
        Element Element { get; }

        Guid? ChannelGroupGuid { get; }
    }
}
