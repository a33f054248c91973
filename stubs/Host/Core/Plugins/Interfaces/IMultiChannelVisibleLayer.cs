// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces
{
    using System.Collections.ObjectModel;

    /// <summary>
    /// A visible layer with several channels (detectors, elements).
    /// </summary>
    public interface IMultiChannelVisibleLayer : IVisibleLayer
    {
        /// <summary>
        /// The layer's channels; their changes are raised through INotifyCollectionChanged.
        /// </summary>
        ReadOnlyObservableCollection<IChannelDefinition> ChannelDefinitions { get; }
    }
}
