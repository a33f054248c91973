// Stand-in for the maker's NanoMineral model (mineral calculations): not the real product.
namespace NanoMineralModel.MineralDatabase
{
    public class MineralCalculationService
    {
    }
}
