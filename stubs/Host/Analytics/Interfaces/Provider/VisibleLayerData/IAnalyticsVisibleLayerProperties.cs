// Stand-in for the host application's analytics API: not the real product.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset;

namespace Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.VisibleLayerData
{
    /// <summary>
    /// Analytics display properties of a visible layer: its channel groups and the properties
    /// of each channel. Raises PropertyChanged with the name of the collection that changed.
    /// </summary>
    public interface IAnalyticsVisibleLayerProperties : INotifyPropertyChanged
    {
        IList<IAnalyticsChannelGroup> ChannelGroups { get; }

        IDictionary<Guid, IAnalyticsChannelProperties> ChannelProperties { get; }

        Guid? SelectedChannelGroupGuid { get; set; }

        void AddChannelGroup(IAnalyticsChannelGroup channelGroup);

        void AddChannelProperties(Guid channelGuid, IAnalyticsChannelProperties channelProperties);

        void RemoveChannelProperties(Guid channelGuid);
    }
}
