// Stand-in for the analytics device interface (FDI): not the real product.
namespace Fdi.Interface.Dataset.Parameters
{
    public interface ISystemType : IDataSetParameter
    {
        string Value { get; set; }
    }
}
