using System;
using Fei.Applications.NanoMineral.BasicTypes;
using Fei.Applications.NanoMineral.Database;
using Fei.Types;
using Maps.Plugins.Services;
using NanoMineralModel.RecipeHelpers;

namespace Maps.Analytics.Plugin.Services.MreDatabaseService
{
    /*
     * The MRE database service handles all access to the global mre.sqlite database from the GUI MAPS process.
     * The MRE database is accessed from Nanomin (the Nanomin database service also handles access to the MRE through database syncing).
     * The two accessing instances of the MRE database from inside different processes is problematic - each EF instance is unaware
     * of the other one changing the database. This will result in corrupt data.
     */
    public class MreDatabaseService: IMreDatabaseService
    {
        /// <summary>
        /// Replaced on every database change; callers holding an older validator or context keep
        /// the old one.
        /// </summary>
        private IMreDatabaseAccessorFactory mreDatabaseAccessorFactory;
        private IMreDatabaseAccessor currentDatabaseAccessor;

        public MreDatabaseService(IMreDatabaseAccessorFactory mreDatabaseAccessorFactory, 
                                  IMreDatabaseSyncService mreDatabaseSyncService)
        {
            this.mreDatabaseAccessorFactory = mreDatabaseAccessorFactory;
            // Built before subscribing, so the first accessor exists before any change
            // notification can arrive.
            UpdateDatabaseAccessor();
            
            mreDatabaseSyncService.DbChanged += MreDatabaseSyncService_DbChanged;
        }

        /*
         * This method creates a new accessor of the mre database.
         */

        private void UpdateDatabaseAccessor()
        {
            Log.Info("Updating mre database accessor...");
            // Creating an accessor migrates the database, so this can be slow and runs on the
            // thread raising DbChanged.
            currentDatabaseAccessor = this.mreDatabaseAccessorFactory.Create();
            // Subscribers are told after the swap so that fetching a validator in the handler
            // returns the new one.
            MreDatabaseUpdated?.Invoke(this, EventArgs.Empty);
            Log.Info("mre database accessor updated");
        }

        private void MreDatabaseSyncService_DbChanged(object sender, EventArgs e)
        {
            UpdateDatabaseAccessor();
        }

        public event EventHandler MreDatabaseUpdated;

        /*
         * Returns a recipe validator object that is bound to the mre database.
         * If the mre database was changed, a new validator object should be fetched.
         */
        public IRecipeValidator GetRecipeValidator()
        {
            return this.currentDatabaseAccessor.GetRecipeValidator();
        }

        public IXRayDbContext GetMreDatabaseContext()
        {
            return this.currentDatabaseAccessor.GetDbContext();
        }
    }
}
