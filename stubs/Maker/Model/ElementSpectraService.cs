// Stand-in for the maker's NanoMineral model (element spectra): not the real product.
namespace NanoMineralModel.RecipeHelpers
{
    public class ElementSpectraService
    {
    }
}
