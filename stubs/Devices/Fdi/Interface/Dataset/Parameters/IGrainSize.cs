// Stand-in for the analytics device interface (FDI): not the real product.
namespace Fdi.Interface.Dataset.Parameters
{
    /// <summary>Smallest grain, in meters.</summary>
    public interface IGrainSize : IDataSetParameter
    {
        double Value { get; set; }
    }
}
