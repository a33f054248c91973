// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces.Services
{
    using System;

    public class LayerEventArgs : EventArgs
    {
        public LayerEventArgs(ILayer layer)
        {
            Layer = layer;
        }

        public ILayer Layer { get; }
    }
}
