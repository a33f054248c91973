/*
 * Reports whether the configured mineralogy tile set export folder exists and is writable. It
 * raises MineralogyTileSetExportLocationChanged when the configuration points to a new folder, and
 * when that folder is created, deleted or renamed on disk. A FileSystemWatcher on the folder's
 * parent directory catches those disk changes, and its handler keeps only events for the exact
 * configured path. Dispose detaches from the configuration event and releases the watcher.
 * WriteAccessChecker tests write permission by writing a probe file and deleting it again.
 */
using System;
using System.IO;
using Maps.Analytics.Plugin.Services.ConfigurationService;
using SystemInterface.IO;
using Maps.Plugins.Services;

namespace Maps.Analytics.Plugin.Services.MineralogyTileSetExportService
{
    public class MineralogyTileSetExportService : IMineralogyTileSetExportService, IDisposable
    {
        private readonly IDirectory directoryWrapper;
        private readonly IConfigurationService configurationService;
        private readonly IWriteAccessChecker writeAccessChecker;

        /// <summary>
        /// Watches the parent of the export folder, not the folder itself, so that creating,
        /// deleting or renaming the folder can be seen.
        /// </summary>
        private readonly FileSystemWatcher fileSystemWatcher;

        public MineralogyTileSetExportService(IDirectory directoryWrapper,
                                              IConfigurationService configurationService,
                                              IWriteAccessChecker writeAccessChecker)
        {
            this.directoryWrapper = directoryWrapper;
            this.configurationService = configurationService;
            this.writeAccessChecker = writeAccessChecker;
            
            fileSystemWatcher = new FileSystemWatcher();
            fileSystemWatcher.Renamed += FileSystemWatcherOnChanged;
            fileSystemWatcher.Deleted += FileSystemWatcherOnChanged;
            fileSystemWatcher.Created += FileSystemWatcherOnChanged;
            // Only directory-name changes are reported, which suits an export location that is a
            // folder rather than a file.
            fileSystemWatcher.NotifyFilter = NotifyFilters.DirectoryName;
            // Runs once here so that a location already present in the configuration is watched
            // from the start.
            UpdateFileWatcherPath();
            
            configurationService.Configuration.MineralogyTileSetExportLocationChanged += ConfigurationOnMineralogyTileSetExportLocationChanged;
        }

        /// <summary>
        /// The watcher is re-pointed before listeners are told, so later disk changes are checked
        /// against the new path.
        /// </summary>
        private void ConfigurationOnMineralogyTileSetExportLocationChanged(object sender, EventArgs e)
        {
            UpdateFileWatcherPath();
            MineralogyTileSetExportLocationChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// For a location "D:\Exports\Tiles" the watcher is set to "D:\Exports". An empty location
        /// or a missing parent returns early and leaves the previous watcher path and enabled state
        /// as they were.
        /// </summary>
        private void UpdateFileWatcherPath()
        {
            if (string.IsNullOrEmpty(configurationService.Configuration.MineralogyTileSetExportLocation))
            {
                return;
            }

            var fileDirectory = Path.GetDirectoryName(configurationService.Configuration.MineralogyTileSetExportLocation);

            if (!Directory.Exists(fileDirectory))
            {
                return;
            }

            fileSystemWatcher.Path = fileDirectory;
            fileSystemWatcher.EnableRaisingEvents = true;
        }
        
        private void FileSystemWatcherOnChanged(object sender, FileSystemEventArgs e)
        {
            // A rename is matched on both its new and its old path, so renaming the export folder
            // away and renaming another folder into its place both raise the event.
            if (e.FullPath == configurationService.Configuration.MineralogyTileSetExportLocation ||
                e is RenamedEventArgs && ((RenamedEventArgs)e).OldFullPath == configurationService.Configuration.MineralogyTileSetExportLocation)
            {
                MineralogyTileSetExportLocationChanged?.Invoke(this, EventArgs.Empty);   
            }
        }

        public bool CurrentExportLocationIsValid()
        {
             return IsDirectoryValidExportLocation(configurationService.Configuration.MineralogyTileSetExportLocation);
        }

        public event EventHandler MineralogyTileSetExportLocationChanged;

        /// <summary>
        /// The existence check comes first, so the write probe only runs against a directory that
        /// is there.
        /// </summary>
        public bool IsDirectoryValidExportLocation(string exportLocation)
        {
            if (!directoryWrapper.Exists(exportLocation))
            {
                return false;
            }

            return writeAccessChecker.HasWriteAccess(exportLocation);
        }
        
        
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The configuration event is detached so the configuration no longer holds this instance
        /// through its handler.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                configurationService.Configuration.MineralogyTileSetExportLocationChanged -= ConfigurationOnMineralogyTileSetExportLocationChanged;
                fileSystemWatcher?.Dispose();
            }
        }
    }

    public class WriteAccessChecker : IWriteAccessChecker
    {
        public bool HasWriteAccess(string directory)
        {
            // The probe uses a fixed name in the target directory, so an existing file with that
            // name is overwritten and then deleted.
            string testFilePath = Path.Combine(directory, "writeCheck.txt");            
            
            try
            {
                // Any exception from the write is caught and treated as having no write access,
                // and execution falls through to return false.
                File.WriteAllText(testFilePath, "access exists!");
                return true;
            }
            catch
            {
                
            }
            finally
            {
                // This delete runs after both success and failure. A delete error is only logged,
                // so it never changes the returned answer.
                try
                {
                    File.Delete(testFilePath);
                }
                catch (Exception e)
                {
                    Log.Error("error deleteing test file that was used to test if we have writing permissions to $" + directory, e); 
                }
            }
            return false;
        }
    }
}
