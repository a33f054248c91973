// Stand-in for the analytics device interface (FDI): not the real product.
namespace Fdi.Interface.Dataset.Parameters
{
    /// <summary>BSE background threshold, 0 to 1.</summary>
    public interface IBseThreshold : IDataSetParameter
    {
        double Value { get; set; }
    }
}
