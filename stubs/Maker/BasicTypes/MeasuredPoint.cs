// Stand-in for the maker's NanoMineral basic types (X-ray measured point row): not the real product.
using System.Runtime.Serialization;

namespace Fei.Applications.NanoMineral.BasicTypes.Models
{
    /// <summary>An X-ray measured point: the tile it lies in and its pixel position in that tile.</summary>
    [DataContract]
    public class MeasuredPoint
    {
        public MeasuredPoint(int tileX, int tileY, int x, int y)
        {
            TileX = tileX;
            TileY = tileY;
            X = x;
            Y = y;
        }

        [DataMember] public int TileX { get; private set; }
        [DataMember] public int TileY { get; private set; }
        [DataMember] public int X { get; private set; }
        [DataMember] public int Y { get; private set; }

        /// <summary>Moves the point to another tile by the given tile offsets.</summary>
        public void ShiftTile(int tileOffsetX, int tileOffsetY)
        {
            TileX += tileOffsetX;
            TileY += tileOffsetY;
        }
    }
}
