/*
 * Exports a mineralogy tile layer's analytics data to a target folder in three steps. First it
 * copies the layer's data files into a Data subfolder, then it copies the BSE pyramid into that
 * same subfolder, and finally it writes a descriptor file. Progress runs from 0 to 1: the file
 * copy covers 0 to 0.5, the pyramid copy 0.5 to 0.99, and 1 is sent once the descriptor exists. A
 * missing source or pyramid folder throws DirectoryNotFoundException before its copy starts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Fei.Applications.NanoMineral.BasicTypes;
using Fei.Applications.NanoMineral.BasicTypes.MapsAcquisitionData;
using Maps.Analytics.Plugin.Services.AnalyticsDatasetStorageService;
using Maps.Analytics.Plugin.Services.AnalyticsLayerDataService;
using Maps.Common.Utils;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;
using SystemInterface.IO;

namespace Maps.Analytics.Plugin.Common
{
    public class MineralogyDataExporter : IMineralogyDataExporter
    {
        /// <summary>
        /// Name of the subfolder that receives the copied data. It is also written into the
        /// descriptor as AcquisitionDataFolder, so the copy target and the descriptor always agree.
        /// </summary>
        public static string DataDirectoryName = "Data";
        /// <summary>
        /// Share of overall progress given to the data-file copy. With 0.49 for the pyramid copy,
        /// 0.01 is left for writing the descriptor.
        /// </summary>
        private static double progressForDataCopy = 0.5;
        private static double progressForPyramidCopy = 0.49;

        private readonly IAnalyticsDatasetStorageService analyticsDatasetStorageService;
        private readonly IDirectory directoryWrapper;
        private readonly IConfigurationProvider configurationProvider;
        private readonly IAnalyticsLayerDataService analyticsLayerDataService;
        private readonly IMapsMineralogyDataFileHandler mapsMineralogyDataFileHandler;
        private readonly IDirectoryActionFactory directoryActionFactory;

        public MineralogyDataExporter(IAnalyticsDatasetStorageService analyticsDatasetStorageService,
            IDirectory directoryWrapper, IConfigurationProvider configurationProvider,
            IAnalyticsLayerDataService analyticsLayerDataService, IMapsMineralogyDataFileHandler mapsMineralogyDataFileHandler,
            IDirectoryActionFactory directoryActionFactory)
        {
            this.analyticsDatasetStorageService = analyticsDatasetStorageService;
            this.directoryWrapper = directoryWrapper;
            this.configurationProvider = configurationProvider;
            this.analyticsLayerDataService = analyticsLayerDataService;
            this.mapsMineralogyDataFileHandler = mapsMineralogyDataFileHandler;
            this.directoryActionFactory = directoryActionFactory;
        }

        /// <summary>
        /// Runs the steps in order on the calling thread, and the descriptor is written only after
        /// both copies return. The cancellation token is handed to the copiers and is not checked
        /// here.
        /// </summary>
        public void CopyMineralogyData(ITileLayer sourceMineralogyTileLayer, string targetDirectory, Action<double> progressCallback,
            CancellationToken cancellationToken)
        {
            CopyDataToDataDirectory(sourceMineralogyTileLayer, targetDirectory, progressCallback, cancellationToken);
            WriteDataFile(sourceMineralogyTileLayer, targetDirectory);
            progressCallback(1);
        }

        private void CopyDataToDataDirectory(ITileLayer sourceMineralogyTileLayer, string targetDirectory,
            Action<double> progressCallback, CancellationToken cancellationToken)
        {
            // Get the path to the mineralogy data
            var sourceAnalyticsDataDir =
                analyticsDatasetStorageService.GetDataLocationForTileLayer(sourceMineralogyTileLayer, configurationProvider);

            // Make sure the data exists
            if (string.IsNullOrEmpty(sourceAnalyticsDataDir) || !directoryWrapper.Exists(sourceAnalyticsDataDir))
            {
                throw new DirectoryNotFoundException(
                    $"Missing mineralogy data for tile layer: {sourceMineralogyTileLayer.DisplayName}. Expected it to be here: {sourceAnalyticsDataDir}");
            }

            // Both copy steps target this same folder, so the pyramid ends up inside Data next to
            // the data files.
            var targetDataDirectory = Path.Combine(targetDirectory, DataDirectoryName);

            // Copy the files and the Bse Pyramid
            CopyMineralogyDataFiles(sourceAnalyticsDataDir, targetDataDirectory, progressCallback, cancellationToken);
            CopyBsePyramid(sourceMineralogyTileLayer, sourceAnalyticsDataDir, targetDataDirectory, progressCallback,
                cancellationToken);
        }
        
        private void CopyMineralogyDataFiles(string sourcedir, string targetDataDirectory, Action<double> progressCallback,
            CancellationToken cancelToken)
        {
             // The saved BSE pyramid info file is excluded from this bulk copy; the pyramid images
             // are copied in their own step.
             var filesToIgnore = new List<string>(){MapsBsePyramidInfo.SavedFileName};
            var copier = directoryActionFactory.CreateDirectoryCopier(sourcedir, targetDataDirectory, cancelToken, filesToIgnore);
            copier.ProgressChanged += (o, e) =>
            {
                // Scales copier progress from percent into this step's share, for example Progress
                // 40 gives 0.5 * 40 / 100 = 0.2.
                progressCallback(progressForDataCopy * copier.Progress / 100);
            };
            copier.Start();
            // Marks the step done at 0.5 once Start returns, even if the copier's last event
            // reported less than 100.
            progressCallback(progressForDataCopy);
        }

        private void CopyBsePyramid(ITileLayer sourceMineralogyTileLayer, string sourceAnalyticsDataDir,
            string targetDir, Action<double> progressCallback, CancellationToken cancelToken)
        {
            // Get the full path to the folder that houses the pyramid images
            var fullPathToBsePyramidDir = GetFullPathToBsePyramidFolder(sourceMineralogyTileLayer, sourceAnalyticsDataDir);

            // Path in Data folder
            var relativePathToBsePyramidLocation = MapsBsePyramidInfo.BsePyramidFolder;

            // Target directory
            var fullTargetPathForBsePyramidDir = Path.Combine(targetDir, relativePathToBsePyramidLocation);

            // Null passes no ignore list, so the whole pyramid folder is copied.
            var copier = directoryActionFactory.CreateDirectoryCopier(fullPathToBsePyramidDir, fullTargetPathForBsePyramidDir, cancelToken, null);
            copier.ProgressChanged += (o, e) =>
            {
                // Offsets by the data-copy share: Progress 50 gives 0.5 + 0.49 * 50 / 100 = 0.745,
                // and Progress 100 gives 0.99.
                progressCallback(progressForDataCopy + progressForPyramidCopy * copier.Progress / 100);
            };
            copier.Start();
        }

        /// <summary>
        /// Takes the layer's relative BSE channel pyramid path from its layer data and resolves it
        /// against the source data folder. If that folder is absent it throws, naming the layer and
        /// the expected path.
        /// </summary>
        private string GetFullPathToBsePyramidFolder(ITileLayer sourceMineralogyTileLayer, string sourceAnalyticsDataDir)
        {
            // Get the full path to the folder that houses the pyramid images
            var mineralogyLayerData = analyticsLayerDataService.GetLayerData(sourceMineralogyTileLayer);
            var fullPathToBsePyramidDir =
                Path.Combine(sourceAnalyticsDataDir, mineralogyLayerData.RelativePathToBseChannelPyramid);

            if (!directoryWrapper.Exists(fullPathToBsePyramidDir))
            {
                var errorMessage =
                    $"Missing BSE pyramid for tile layer: {sourceMineralogyTileLayer.DisplayName}. Expected it to be here: {fullPathToBsePyramidDir}";
                throw new DirectoryNotFoundException(errorMessage);
            }

            return fullPathToBsePyramidDir;
        }

        /// <summary>
        /// Writes the descriptor at the target root, named after the layer's display name plus the
        /// mineralogy file extension. It records the relative data folder, the layer's Guid as
        /// TileSetId and its display name.
        /// </summary>
        private void WriteDataFile(ITileLayer sourceMineralogyTileLayer, string targetDir)
        {
            var fileContents = new MapsMineralogyData
            {
                AcquisitionDataFolder = DataDirectoryName,
                TileSetId = sourceMineralogyTileLayer.Guid,
                TileSetName = sourceMineralogyTileLayer.DisplayName
            };

            string fileName = Path.Combine(targetDir, sourceMineralogyTileLayer.DisplayName + MapsMineralogyData.FileExtension);

            mapsMineralogyDataFileHandler.Write(fileName, fileContents);
        }
    }
}
