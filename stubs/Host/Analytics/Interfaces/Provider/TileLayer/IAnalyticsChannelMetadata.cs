// Stand-in for the host application's analytics API: not the real product.
using System;
using System.Collections.Generic;

namespace Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.TileLayer.LayerData
{
    /// <summary>
    /// What a provider tells about a channel. Its colour is the provider's own business.
    /// </summary>
    public interface IAnalyticsChannelMetadata
    {
        string Name { get; }

        Dictionary<string, object> Metadata { get; }

        Guid? ChannelGroupGuid { get; }
    }
}
