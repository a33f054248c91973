// Stand-in for the host application's services (in memory, for an example host and tests): not the real product.
namespace Maps.Plugins.Services.Host
{
    using System;
    using System.Collections.ObjectModel;
    using Maps.Plugins.Interfaces;

    /// <summary>
    /// A visible layer with channels; Channels is the writable side of ChannelDefinitions.
    /// </summary>
    public class VisibleLayer : Layer, IMultiChannelVisibleLayer
    {
        public VisibleLayer(string displayName, Guid pluginGuid = default(Guid))
            : base(displayName, pluginGuid)
        {
            ChannelDefinitions = new ReadOnlyObservableCollection<IChannelDefinition>(Channels);
        }

        public ObservableCollection<IChannelDefinition> Channels { get; } = new ObservableCollection<IChannelDefinition>();

        public ReadOnlyObservableCollection<IChannelDefinition> ChannelDefinitions { get; }
    }
}
