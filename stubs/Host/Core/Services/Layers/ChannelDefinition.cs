// Stand-in for the host application's services (in memory, for an example host and tests): not the real product.
namespace Maps.Plugins.Services.Host
{
    using System;
    using Maps.Plugins.Interfaces;

    public class ChannelDefinition : IChannelDefinition
    {
        public ChannelDefinition(string displayName)
        {
            DisplayName = displayName;
        }

        public Guid Guid { get; set; } = Guid.NewGuid();

        public string DisplayName { get; set; }

        public bool IsSelectable { get; set; } = true;

        public bool IsVisible { get; set; } = true;
    }
}
