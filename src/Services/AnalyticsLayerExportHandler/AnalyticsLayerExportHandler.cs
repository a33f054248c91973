/*
 * Carries a layer's analytics data into another project on export, and does nothing unless the
 * mineralogy classification license is activated. For a tile layer, it copies the source data
 * folder into the target project's folder. It then copies the BSE pyramid if one is recorded and
 * missing at the target, points the target's database entry at the new folder, and hands layer
 * data to the layer data service. For a multi-channel visible layer, only the visible layer
 * properties are exported. Every collaborator, including the file, directory and path wrappers, is
 * resolved from AnalyticsServices on each access.
 */
using Maps.Analytics.Plugin.Common.DirectoryCopier;
using Maps.Analytics.Plugin.Services.AnalyticsLayerDataService;
using Maps.Analytics.Plugin.Services.AnalyticsDatasetStorageService;
using Maps.Analytics.Plugin.Services.AnalyticsVisibleLayerPropertiesService;
using Maps.Analytics.Plugin.Services.NanominDatabaseService;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;
using SystemInterface.IO;

namespace Maps.Analytics.Plugin.Services.AnalyticsLayerExportHandler
{
    public class AnalyticsLayerExportHandler : ILayerExportHandler
    {
        private IDirectoryCopierFactory directoryCopierFactory
        {
            get { return AnalyticsServices.Get<IDirectoryCopierFactory>(); }
        }

        private INanominDatabaseService nanominDatabaseService
        {
            get { return AnalyticsServices.Get<INanominDatabaseService>(); }
        }

        private IDirectory directoryWrapper
        {
            get { return AnalyticsServices.Get<IDirectory>(); }
        }

        private INanominBsePyramidInfo nanominBsePyramidInfo
        {
            get { return AnalyticsServices.Get<INanominBsePyramidInfo>(); }
        }

        private IConfigurationProvider ConfigurationProvider
        {
            get { return AnalyticsServices.Get<IConfigurationProvider>(); }
        }

        private IFile fileWrapper
        {
            get { return AnalyticsServices.Get<IFile>(); }
        }

        private IPath pathWrapper
        {
            get { return AnalyticsServices.Get<IPath>(); }
        }

        private IAnalyticsVisibleLayerPropertiesService AnalyticsVisibleLayerPropertiesService
        {
            get { return AnalyticsServices.Get<IAnalyticsVisibleLayerPropertiesService>(); }
        }

        private IAnalyticsLayerDataService AnalyticsLayerDataService
        {
            get { return AnalyticsServices.Get<IAnalyticsLayerDataService>(); }
        }

        private IAnalyticsDatasetStorageService AnalyticsDatasetStorageService
        {
            get { return AnalyticsServices.Get<IAnalyticsDatasetStorageService>(); }
        }

        private bool IsMineralogyLicensed
        {
            // Resolves the license service and queries the mineralogy classification option on
            // every read.
            get { return AnalyticsServices.Get<Maps.Licensing.Interfaces.ILicenseService>().GetLicense(Maps.Licensing.Interfaces.LicenseOptionName.IsMineralogyClassification).IsActivated; }
        }

        public void OnExportLayer(ILayer sourceLayer, ILayer targetLayer, IConfigurationProvider targetProjectConfigurationProvider)
        {
            if (!IsMineralogyLicensed)
                return;

            var tileLayer = sourceLayer as ITileLayer;
            if (tileLayer != null)
            {
                // A direct cast, so a target that is not an ITileLayer throws
                // InvalidCastException.
                ITileLayer analyticTileLayer = (ITileLayer)targetLayer;

                // The source folder is located through the current project's configuration
                // provider, and the target folder through the target project's provider. Both are
                // named from their layer's GUID prefix.
                string fullPath = AnalyticsDatasetStorageService.GetDataLocationForTileLayer(tileLayer, ConfigurationProvider);

                if (!string.IsNullOrEmpty(fullPath) && directoryWrapper.Exists(fullPath))
                {
                    string targetDir = AnalyticsDatasetStorageService.GetDataLocationForTileLayer(analyticTileLayer, targetProjectConfigurationProvider);
                    CopyAllAnalyticsFiles(fullPath, targetDir);
                    CopyBsePyramidIfItExists(fullPath, targetDir);
                    nanominDatabaseService.UpdateTileLayerEntryWithNewTileSet(analyticTileLayer, targetDir);
                }
                // Runs even when the source data folder is missing, so layer data and the portable
                // dataset are still exported.
                AnalyticsLayerDataService.OnExportLayer(tileLayer, analyticTileLayer, targetProjectConfigurationProvider);
                // Returning here stops a tile layer from also being handled as a visible layer
                // below.
                return;
            }

            var visibleLayer = sourceLayer as IMultiChannelVisibleLayer;
            if (visibleLayer != null)
            {
                IMultiChannelVisibleLayer analyticVisibleLayer = (IMultiChannelVisibleLayer)targetLayer;
                AnalyticsVisibleLayerPropertiesService.OnExportLayer(visibleLayer, analyticVisibleLayer, targetProjectConfigurationProvider);
            }
        }

        private void CopyAllAnalyticsFiles(string sourcedir, string targetDir)
        {
            IDirectoryCopier copier = directoryCopierFactory.Create(sourcedir, targetDir);
            copier.Copy();
        }

        private void CopyBsePyramidIfItExists(string sourceDir, string targetDir)
        {
            string nanominBsePyramidInfoFilePath = pathWrapper.Combine(sourceDir, nanominBsePyramidInfo.NanominBsePyramidInfoFileName);

            if (!fileWrapper.Exists(nanominBsePyramidInfoFilePath))
                return;

            // The relative path read from the info file is applied under both roots, so the
            // pyramid keeps the same relative location in the target folder.
            string bsePyramidRelativePath = nanominBsePyramidInfo.ReadRelativePath(sourceDir);

            string bsePyramidSourcePath = pathWrapper.Combine(sourceDir, bsePyramidRelativePath);
            string bsePyramidTargetPath = pathWrapper.Combine(targetDir, bsePyramidRelativePath);
            if (directoryWrapper.Exists(bsePyramidTargetPath))
                return; // Nothing done to target, because it already exists.

            IDirectoryCopier copier = directoryCopierFactory.Create(bsePyramidSourcePath, bsePyramidTargetPath);
            copier.Copy();
        }
    }
}
