// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces.Services
{
    using System.Drawing;

    /// <summary>
    /// Where a tile landed in the stitched image (pixels).
    /// </summary>
    public interface IStitchedTileInfo
    {
        int Row { get; }

        int Column { get; }

        PointF StitchedPosition { get; }

        Size ImageSize { get; }
    }
}
