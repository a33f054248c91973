// Stand-in for the maker's NanoMineral basic types (one stitched tile): not the real product.
using System.Drawing;
using System.Runtime.Serialization;

namespace Fei.Applications.NanoMineral.BasicTypes.Models
{
    /// <summary>A tile: its grid index (column, row) and its region in the stitched image.</summary>
    [DataContract]
    public class Tile
    {
        public Tile(Point index, Point location, Size size)
        {
            Index = index;
            Region = new Rectangle(location, size);
        }

        [DataMember] public Point Index { get; private set; }
        [DataMember] public Rectangle Region { get; private set; }
    }
}
