// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces
{
    /// <summary>
    /// A layer with image content.
    /// </summary>
    public interface IVisibleLayer : ILayer
    {
    }
}
