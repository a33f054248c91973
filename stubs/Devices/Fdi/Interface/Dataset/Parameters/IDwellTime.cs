// Stand-in for the analytics device interface (FDI): not the real product.
namespace Fdi.Interface.Dataset.Parameters
{
    /// <summary>Dwell time per pixel, in seconds.</summary>
    public interface IDwellTime : IDataSetParameter
    {
        double Value { get; set; }
    }
}
