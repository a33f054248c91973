// Stand-in for the maker's NanoMineral model (nearby-mineral finder that finds none): not the real product.
using Fei.Applications.NanoMineral.Database;

namespace NanoMineralModel.MineralDatabase
{
    public class NearbyMineralFinderServiceAsNullOnly : INearbyMineralFinderService
    {
    }
}
