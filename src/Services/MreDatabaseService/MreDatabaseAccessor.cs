using Fei.Applications.NanoMineral.Database;
using NanoMineralModel.RecipeHelpers;

namespace Maps.Analytics.Plugin.Services.MreDatabaseService
{
    /*
     * Handle all communication with the database.
     * By design, we do not want outside entities to handle the dbcontext outside of this class, unless absolutely necessary.
     * When a new version of ced is downloaded, this class will become defunct and a new instance of it is created.
     * This way, we free resources when outside entities will not block writing when the mre database is changed.
     */
    public class MreDatabaseAccessor: IMreDatabaseAccessor
    {
        /// <summary>
        /// The context factory and validator belong to one database snapshot; a changed database
        /// gets a new accessor rather than updating this one.
        /// </summary>
        private readonly MineralReferenceDbContextFactory mineralReferenceDbContextFactory;
        private readonly RecipeValidator recipeValidator;

        public MreDatabaseAccessor(MineralReferenceDbContextFactory mineralReferenceDbContextFactory, INearbyMineralFinderService nearbyMineralFinderService)
        {
            this.mineralReferenceDbContextFactory = mineralReferenceDbContextFactory;
            var mineralReferenceDataLoaderFactory = new NanoMineralModel.MineralDatabase.MineralReferenceDataLoaderFactory(this.mineralReferenceDbContextFactory, new ElementSpectraService(),
                                                                                                new NanoMineralModel.MineralDatabase.MineralCalculationService(), nearbyMineralFinderService);
            // Must run before the validator is built and before any context is handed out, since
            // both read the schema.
            this.mineralReferenceDbContextFactory.MigrateToLatest(); /* THIS IS CRITICAL -
                                           we need to be sure we have the latest db version before we call other meyhods in this class*/
            this.recipeValidator = new RecipeValidator(mineralReferenceDbContextFactory, mineralReferenceDataLoaderFactory, new Fei.Applications.NanoMineral.Utils.ColourTheme.WinformColourTheme());
        }

        public IXRayDbContext GetDbContext()
        {
            // Each call opens a new read-write context that the caller must dispose.
            return mineralReferenceDbContextFactory.Connect(DbConnectMode.ReadWrite);
        }

        public IRecipeValidator GetRecipeValidator()
        {
            return recipeValidator;
        }
    }
}
