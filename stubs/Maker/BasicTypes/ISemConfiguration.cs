// Stand-in for the maker's NanoMineral basic types (SEM configuration): not the real product.
namespace Fei.Applications.NanoMineral.BasicTypes
{
    /// <summary>A SEM configuration recipes are valid for.</summary>
    public interface ISemConfiguration
    {
    }
}
