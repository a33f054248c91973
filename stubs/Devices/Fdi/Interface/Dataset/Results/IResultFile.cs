// Stand-in for the analytics device interface (FDI): not the real product.
namespace Fdi.Interface.Dataset.Results
{
    public interface IResultFile
    {
        string Name { get; }

        string File { get; }
    }
}
