/*
 * Pairs a channel id with its metadata. VeloxAnalyticsDataset builds a fresh set of these on every
 * read of its Channels list.
 */
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.TileLayer.LayerData;
using System;

namespace Maps.Analytics.Plugin.PublicServices.AnalyticsProvider.Dataset
{
    public class Channel : IChannel
    {
        public Channel(IAnalyticsChannelMetadata channelMetaData, Guid channelId)
        {
            ChannelMetadata = channelMetaData;
            Id = channelId;
        }

        public Guid Id { get; }

        public IAnalyticsChannelMetadata ChannelMetadata { get; }
    }
}
