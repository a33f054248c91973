// Stand-in for the maker's NanoMineral utilities (colour theme of recipe reports): not the real product.
using Fei.Applications.NanoMineral.Utils.Interfaces.Services;

namespace Fei.Applications.NanoMineral.Utils.ColourTheme
{
    public class WinformColourTheme : IColourTheme
    {
    }
}
