// Stand-in for the analytics device interface (FDI): not the real product.
namespace Fdi.Interface.Dataset.Parameters
{
    /// <summary>High voltage, in volts.</summary>
    public interface IBseHighVoltage : IDataSetParameter
    {
        double Value { get; set; }
    }
}
