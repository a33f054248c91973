// Stand-in for the maker's NanoMineral model (loader of mineral reference data): not the real product.
using Fei.Applications.NanoMineral.Database;
using NanoMineralModel.RecipeHelpers;

namespace NanoMineralModel.MineralDatabase
{
    public class MineralReferenceDataLoaderFactory
    {
        public MineralReferenceDataLoaderFactory(MineralReferenceDbContextFactory dbContextFactory, ElementSpectraService elementSpectraService,
            MineralCalculationService mineralCalculationService, INearbyMineralFinderService nearbyMineralFinderService)
        {
            DbContextFactory = dbContextFactory;
        }

        public MineralReferenceDbContextFactory DbContextFactory { get; }
    }
}
