// Stand-in shared by the device stand-ins (FDI devices, Velox): not the real product.
using System;
using FdiResults = Fdi.Interface.Dataset.Results;
using VeloxResults = Maps.Analytics.Velox.Interface.Dataset.Results;

namespace Maps.Stubs.Devices
{
    public class StandInChannelGroup : FdiResults.IChannelGroup, VeloxResults.IChannelGroup
    {
        public StandInChannelGroup(string displayName)
        {
            DisplayName = displayName;
        }

        public string DisplayName { get; }

        public Guid Guid { get; } = Guid.NewGuid();
    }
}
