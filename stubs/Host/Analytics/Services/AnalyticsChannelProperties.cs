// Stand-in for the host application's analytics API: not the real product.
using System;
using System.Runtime.Serialization;
using Maps.Common.Services;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.VisibleLayerData;

namespace Maps.Plugins.Services.AnalyticsService
{
    /// <summary>
    /// Analytics properties of one channel: the element it shows and its channel group.
    /// </summary>
    [Serializable]
    [DataContract(IsReference = true, Name = "AnalyticsChannelProperties")]
    public class AnalyticsChannelProperties : IAnalyticsChannelProperties
    {
        public AnalyticsChannelProperties(Element element, Guid? channelGroupGuid)
        {
            Element = element;
            ChannelGroupGuid = channelGroupGuid;
        }

        [DataMember]
        public Element Element { get; private set; }

        [DataMember]
        public Guid? ChannelGroupGuid { get; private set; }
    }
}
