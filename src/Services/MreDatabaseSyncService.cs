using Fei.Applications.NanoMineral.Database;
using Maps.Plugins.Interfaces.Analytics;
using Maps.Plugins.Services;
using Nano.Utils.Common.Collections;
using System;
using System.IO;

namespace Maps.Analytics.Plugin.Services
{
    /// <summary>
    /// Service for syncing MRE database from remote service to local storage
    /// Stores a temporary copy of the database locally that will be used for all reference lookups
    /// </summary>
    /// <see cref="IMreDatabaseSyncService"/>
    public class MreDatabaseSyncService : IMreDatabaseSyncService
    {
        private readonly NanominAppService.INanominAppService nanominAppService;
        private string localHash;
        /// <summary>
        /// Temporary copies live in the system temp folder, and every file there with the prefix
        /// below is deleted at construction.
        /// </summary>
        private string tempLocationForCacheCopy = Path.GetFullPath(Path.GetTempPath());
        /// <summary>
        /// Any file in the temp folder whose name starts with this prefix is treated as a leftover
        /// copy and deleted, so the prefix must stay unique to this service.
        /// </summary>
        private string tempCopyFileNamePrefix = "MapsMreDb_";

        /// <summary>
        /// Event raised when a new mre database has been downloaded and database reconnection is required
        /// </summary>
        public event EventHandler DbChanged;

        /// <summary>
        /// Constructor for MreDatabase service
        /// </summary>
        /// <param name="nanominAppService"></param>
        public MreDatabaseSyncService(NanominAppService.INanominAppService nanominAppService)
        {
            this.nanominAppService = nanominAppService;
            // Leftover copies are removed before the connection handler is attached, so cleanup
            // never runs while a sync is writing a new copy.
            CleanUpExistingTemporaryMreDbCopies();
            nanominAppService.IsConnectedToNanominWcfServiceChanged += NanominAppService_IsConnectedToNanominWcfServiceChanged;
        }

        /// <summary>
        /// connection event handler - performs sync of mre database on connection event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NanominAppService_IsConnectedToNanominWcfServiceChanged(object sender, EventArgs e)
        {
            // The event fires on both connect and disconnect; a sync is only attempted when the
            // new state is connected.
            if (nanominAppService.IsNanominConnected)
            {
                SyncMreDatabase();
            }
        }

        /// <summary>
        /// Syncs mre database over if hash tags are different
        /// </summary>
        public void SyncMreDatabase()
        {
            Log.Info("Syncing mre database...");

            // Checked before the try block so that this exception reaches the caller as is,
            // without clearing localHash or being wrapped.
            if (!nanominAppService.IsNanominConnected)
            {
                throw new InvalidOperationException("Failed to sync Mre Database. Maps is not connected to the Nanomin Service.");
            }

            try
            {
                //Check if local and remote dbs are the same.. skip if they are.
                string remoteHash = nanominAppService.GetMreDatabaseHash();
                // An empty localHash means the first sync or a failed sync, so the download is
                // forced even if the remote hash would compare equal.
                if (!string.IsNullOrEmpty(localHash) && localHash.Equals(remoteHash))
                {
                    Log.Info("Local MRE database copy up to date. Skipping MRE database sync.");
                    return;
                }

                //Copy db over to local machine
                using (var mreDbStream = nanominAppService.GetMreDatabaseAsStream())
                {
                    string newMreDbTempFilePath = CopyRemoteMreDbToLocalTempFile(mreDbStream);

                    //overwrite old mre database
                    var mreDbFilePath = DataLocation.GetReferenceDbFilePath();
                    // The temp file is written completely before this copy, so the reference
                    // database path is only overwritten with a full download; the temp file itself
                    // is left in place until the next startup cleanup.
                    File.Copy(newMreDbTempFilePath, mreDbFilePath, overwrite: true);
                    // The hash read before the download is recorded, so an update on the server
                    // during the download is fetched by the next sync.
                    localHash = remoteHash;

                    Log.Info("Mre Database updated at: " + mreDbFilePath);
                }

                Log.Info("Syncing complete");

                // Notify listeners that database has changed
                DbChanged?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                // Clearing the hash makes the next sync download again instead of trusting a copy
                // that may be partial.
                localHash = string.Empty;
                string errorMessage = "Failed to sync mre database";
                Log.Error(errorMessage, ex);
                throw new Exception(errorMessage, ex);
            }
        }

        /// <summary>
        /// copies remote database to local temporary path
        /// </summary>
        /// <param name="mreDbStream"></param>
        /// <returns></returns>
        private string CopyRemoteMreDbToLocalTempFile(Stream mreDbStream)
        {
            //Create new filepath for the new database to be stored
            var newMreDbTempFilePath = GetNewlocalFilePath();

            Log.Info($"Copying mre database to temporary location: {newMreDbTempFilePath}");

            //Copy temporary file into temp location
            byte[] buffer = new byte[2048];
            using (var cacheFile = new FileStream(newMreDbTempFilePath, FileMode.Create, FileAccess.Write))
            {
                // Copies in 2048-byte chunks until Read returns 0; a zero-length stream yields an
                // empty file.
                var bytes = mreDbStream.Read(buffer, 0, 2048);
                while (bytes > 0)
                {
                    cacheFile.Write(buffer, 0, bytes);
                    bytes = mreDbStream.Read(buffer, 0, 2048);
                }

                cacheFile.Close();
                Log.Info($"New Mre Db saved locally in {newMreDbTempFilePath}");
            }

            return newMreDbTempFilePath;
        }

        /// <summary>
        /// gets a new temporary file path
        /// </summary>
        /// <returns></returns>
        private string GetNewlocalFilePath()
        {
            // A random name only; no file is created for it.
            var tempFileName = Path.GetRandomFileName();
            return Path.Combine(tempLocationForCacheCopy, tempCopyFileNamePrefix + tempFileName);
        }

        /// <summary>
        /// Cleans up any leftover temporary mre databases
        /// </summary>
        private void CleanUpExistingTemporaryMreDbCopies()
        {
            // Files that cannot be deleted, for example because they are still open, are skipped
            // so that construction never fails.
            Directory.GetFiles(tempLocationForCacheCopy, tempCopyFileNamePrefix + "*").ForEach(file =>
            {
                try
                {
                    File.Delete(file);
                }
                catch (Exception)
                {
                    // ignored
                }
            });
        }
    }
}
