// Stand-in for the maker's NanoMineral basic types (stitch information of a tile set): not the real product.
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;

namespace Fei.Applications.NanoMineral.BasicTypes.Models
{
    /// <summary>The stitched image size and where each tile lies in it.</summary>
    [DataContract]
    public class StitchInformation
    {
        public StitchInformation(Size imageSize, List<Tile> tiles)
        {
            ImageSize = imageSize;
            Tiles = tiles;
        }

        [DataMember] public Size ImageSize { get; private set; }
        [DataMember] public List<Tile> Tiles { get; private set; }
    }
}
