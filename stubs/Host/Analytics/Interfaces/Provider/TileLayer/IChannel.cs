// Stand-in for the host application's analytics API: not the real product.
using System;

namespace Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.TileLayer.LayerData
{
    /// <summary>
    /// A channel of an analytics dataset.
    /// </summary>
    public interface IChannel
    {
        Guid Id { get; }

        IAnalyticsChannelMetadata ChannelMetadata { get; }
    }
}
