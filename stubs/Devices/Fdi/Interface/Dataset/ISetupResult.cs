// Stand-in for the analytics device interface (FDI): not the real product.
namespace Fdi.Interface.Dataset
{
    public interface ISetupResult
    {
        int? ResolutionWidth { get; }

        int? ResolutionHeight { get; }
    }
}
