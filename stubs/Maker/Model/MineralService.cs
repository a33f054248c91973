// Stand-in for the maker's NanoMineral model (mineral service): not the real product.
using Fei.Applications.NanoMineral.Database;

namespace NanoMineralModel.MineralDatabase
{
    public class MineralService
    {
        public MineralService(INearbyMineralFinderService nearbyMineralFinderService)
        {
        }
    }
}
