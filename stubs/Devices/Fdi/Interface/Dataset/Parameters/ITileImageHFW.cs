// Stand-in for the analytics device interface (FDI): not the real product.
namespace Fdi.Interface.Dataset.Parameters
{
    /// <summary>Horizontal field width of a tile image, in meters.</summary>
    public interface ITileImageHFW : IDataSetParameter
    {
        double Value { get; set; }
    }
}
