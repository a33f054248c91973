// Stand-in for the maker's NanoMineral utilities (colour theme of recipe reports): not the real product.
namespace Fei.Applications.NanoMineral.Utils.Interfaces.Services
{
    /// <summary>The colours recipe reports use (the plug-in reads none of them).</summary>
    public interface IColourTheme
    {
    }
}
