// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces
{
    using System.Collections.Generic;

    /// <summary>
    /// A folder of layers.
    /// </summary>
    public interface ILayerGroup : ILayer
    {
        IList<ILayer> Children { get; }
    }
}
