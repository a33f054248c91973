// Stand-in for the host application's services (in memory, for an example host and tests): not the real product.
namespace Maps.Plugins.Services.Host
{
    using System.Collections.Generic;
    using Maps.Plugins.Interfaces;

    public class LayerGroup : Layer, ILayerGroup
    {
        public LayerGroup(string displayName)
            : base(displayName)
        {
        }

        public IList<ILayer> Children { get; } = new List<ILayer>();
    }
}
