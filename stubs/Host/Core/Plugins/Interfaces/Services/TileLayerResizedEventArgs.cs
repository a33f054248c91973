// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces.Services
{
    /// <summary>
    /// A tile layer's grid was resized; Left and Up say whether it grew or shrank on those sides
    /// (which moves the indices of its existing tiles).
    /// </summary>
    public class TileLayerResizedEventArgs : TileLayerEventArgs
    {
        public TileLayerResizedEventArgs(ITileLayer tileLayer, int oldColumns, int oldRows, bool left, bool up)
            : base(tileLayer)
        {
            OldColumns = oldColumns;
            OldRows = oldRows;
            Left = left;
            Up = up;
        }

        public int OldColumns { get; }

        public int OldRows { get; }

        public bool Left { get; }

        public bool Up { get; }
    }
}
