// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces.Services
{
    public class TileLayerEventArgs : LayerEventArgs
    {
        public TileLayerEventArgs(ITileLayer tileLayer)
            : base(tileLayer)
        {
        }

        public ITileLayer TileLayer => (ITileLayer)Layer;
    }
}
