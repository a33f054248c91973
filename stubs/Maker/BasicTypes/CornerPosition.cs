// Stand-in for the maker's NanoMineral basic types (corner of a tile set): not the real product.
namespace Fei.Applications.NanoMineral.BasicTypes.Models.StagePosition
{
    /// <summary>Which corner of a stitched tile set a stage position belongs to.</summary>
    public enum CornerPosition
    {
        TopLeft,
        TopRight,
        BottomRight,
        BottomLeft
    }
}
