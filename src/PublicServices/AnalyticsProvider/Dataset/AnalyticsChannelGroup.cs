/*
 * Immutable pair of a display name and a GUID for one channel group; each channel refers to its
 * group through ChannelGroupGuid.
 */
using System;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset;

namespace Maps.Analytics.Plugin.PublicServices.AnalyticsProvider.Dataset
{
    public class AnalyticsChannelGroup : IAnalyticsChannelGroup
    {
        public AnalyticsChannelGroup(string name, Guid guid)
        {
            this.DisplayName = name;
            this.Guid = guid;
        }
        public string DisplayName { get; }
        public Guid Guid { get; }
    }
}
