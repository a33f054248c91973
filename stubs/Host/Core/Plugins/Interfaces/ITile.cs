// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces
{
    /// <summary>
    /// One tile of a tile layer.
    /// </summary>
    public interface ITile
    {
        int Row { get; }

        int Column { get; }
    }
}
