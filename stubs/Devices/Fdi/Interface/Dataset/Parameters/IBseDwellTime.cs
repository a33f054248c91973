// Stand-in for the analytics device interface (FDI): not the real product.
namespace Fdi.Interface.Dataset.Parameters
{
    /// <summary>BSE dwell time per pixel, in seconds.</summary>
    public interface IBseDwellTime : IDataSetParameter
    {
        double Value { get; set; }
    }
}
