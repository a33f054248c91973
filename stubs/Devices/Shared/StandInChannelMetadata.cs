// Stand-in shared by the device stand-ins (FDI devices, Velox): not the real product.
using System;
using System.Collections.Generic;
using System.Drawing;
using FdiResults = Fdi.Interface.Dataset.Results;
using VeloxResults = Maps.Analytics.Velox.Interface.Dataset.Results;

namespace Maps.Stubs.Devices
{
    public class StandInChannelMetadata : FdiResults.IChannelMetadata, VeloxResults.IChannelMetadata
    {
        public StandInChannelMetadata(string name, Color color, Guid channelGroupGuid)
        {
            Name = name;
            Color = color;
            ChannelGroupGuid = channelGroupGuid;
            Metadata = new Dictionary<string, object> { { "Channel", name } };
        }

        public string Name { get; }

        public Color Color { get; }

        public bool IsAdditive => true;

        public IDictionary<string, object> Metadata { get; }

        public Guid ChannelGroupGuid { get; }
    }
}
