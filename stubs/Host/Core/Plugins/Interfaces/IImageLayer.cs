// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces
{
    /// <summary>
    /// A single (e.g. stitched) image layer.
    /// </summary>
    public interface IImageLayer : IMultiChannelVisibleLayer
    {
    }
}
