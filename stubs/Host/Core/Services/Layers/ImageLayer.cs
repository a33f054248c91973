// Stand-in for the host application's services (in memory, for an example host and tests): not the real product.
namespace Maps.Plugins.Services.Host
{
    using Maps.Plugins.Interfaces;

    public class ImageLayer : VisibleLayer, IImageLayer
    {
        public ImageLayer(string displayName)
            : base(displayName)
        {
        }
    }
}
