// Stand-in for the host application's analytics API: not the real product.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.VisibleLayerData;

namespace Maps.Plugins.Services.AnalyticsService
{
    /// <summary>
    /// Analytics display properties of a visible layer. Serialized by data contract; the fields
    /// marked DataMember are persisted.
    /// </summary>
    [Serializable]
    [DataContract(IsReference = true, Name = "AnalyticsVisibleLayerProperties")]
    [KnownType(typeof(AnalyticsChannelProperties))]
    public class AnalyticsVisibleLayerProperties : IAnalyticsVisibleLayerProperties, ICloneable
    {
        [DataMember]
        private List<IAnalyticsChannelGroup> channelGroups = new List<IAnalyticsChannelGroup>();

        [DataMember]
        private Dictionary<Guid, IAnalyticsChannelProperties> channelProperties = new Dictionary<Guid, IAnalyticsChannelProperties>();

        [DataMember]
        private Guid? selectedChannelGroupGuid;

        public IList<IAnalyticsChannelGroup> ChannelGroups => channelGroups;

        public IDictionary<Guid, IAnalyticsChannelProperties> ChannelProperties => channelProperties;

        public Guid? SelectedChannelGroupGuid
        {
            get { return selectedChannelGroupGuid; }
            set
            {
                selectedChannelGroupGuid = value;
                OnPropertyChanged();
            }
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public void AddChannelGroup(IAnalyticsChannelGroup channelGroup)
        {
            channelGroups.Add(channelGroup);
            OnPropertyChanged(nameof(ChannelGroups));
        }

        /// <summary>Adds the channel's properties, or replaces those it had.</summary>
        public void AddChannelProperties(Guid channelGuid, IAnalyticsChannelProperties properties)
        {
            channelProperties[channelGuid] = properties;
            OnPropertyChanged(nameof(ChannelProperties));
        }

        public void RemoveChannelProperties(Guid channelGuid)
        {
            if (channelProperties.Remove(channelGuid))
            {
                OnPropertyChanged(nameof(ChannelProperties));
            }
        }

        /// <summary>
        /// A copy with its own group list and property dictionary; the groups and channel
        /// properties themselves are shared, since neither changes after it is made.
        /// </summary>
        public object Clone()
        {
            return new AnalyticsVisibleLayerProperties
            {
                channelGroups = new List<IAnalyticsChannelGroup>(channelGroups),
                channelProperties = new Dictionary<Guid, IAnalyticsChannelProperties>(channelProperties),
                selectedChannelGroupGuid = selectedChannelGroupGuid
            };
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
