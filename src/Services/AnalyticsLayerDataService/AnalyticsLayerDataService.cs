using Maps.Analytics.Plugin.Properties;
using Maps.Analytics.Plugin.Services.AnalyticsLayerDataService.DataTypes;
using Maps.Analytics.Plugin.Services.AnalyticsVisibleLayerPropertiesService;
using Maps.Analytics.Plugin.Services.NanominAppService;
using Maps.Common.Services;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.AnalyticsService;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.TileLayer.LayerData;
using Maps.Plugins.Services.AnalyticsService;
using Maps.Plugins.Services.Layers.DataCache;
using System.IO;

namespace Maps.Analytics.Plugin.Services.AnalyticsLayerDataService
{
    /// <summary>
    /// Keeps analytics data per tile layer and fiducial data per annotation layer, and clears it
    /// when layers are removed or reset.
    /// </summary>
    public class AnalyticsLayerDataService : IAnalyticsLayerDataService
    {
        readonly TileLayerDataCache<AnalyticsLayerData>
            analyticsLayerDataCache;

        readonly AnnotationLayerDataCache<MineralogyFiducialLayerData>
            mineralogyFiducialDataCache;

        private readonly INanominLayerDataHelper nanominLayerDataHelper;

        private ILayersManagerService LayersManagerService
        {
            get { return MapsServices.GetService<ILayersManagerService>(); }
        }

        /// <summary>
        /// Gets the service providing access to the Analytics service.
        /// </summary>
        private IAnalyticsService AnalyticsService
        {
            get { return MapsServices.GetService<IAnalyticsService>(); }
        }
        private IAnalyticsVisibleLayerPropertiesService AnalyticsVisibleLayerPropertiesService
        {
            get { return AnalyticsServices.Get<IAnalyticsVisibleLayerPropertiesService>(); }
        }
        private IConfigurationProvider ConfigurationProvider
        {
            get { return AnalyticsServices.Get<IConfigurationProvider>(); }
        }

        /// <summary>
        /// Subscribes to layer events at construction, so the layers manager must already be
        /// registered at that point.
        /// </summary>
        public AnalyticsLayerDataService(IServiceLocator serviceLocator, INanominLayerDataHelper nanominLayerDataHelper)
        {
            analyticsLayerDataCache = new TileLayerDataCache<AnalyticsLayerData>(
                PluginIds.AnalyticsPlugin,
                serviceLocator);
            mineralogyFiducialDataCache = new AnnotationLayerDataCache<MineralogyFiducialLayerData>(
                PluginIds.AnalyticsPlugin,
                serviceLocator);
            this.nanominLayerDataHelper = nanominLayerDataHelper;

            // setup event handler for when a mineral layer is taken off of a stack
            // and placed on the main layer
            LayersManagerService.TileLayerReset += LayersManagerService_TileLayerReset;

            LayersManagerService.LayerRemoved += LayersManagerService_TileLayerRemoved;
        }

        /// <summary>
        /// A layer can match both checks; each matching cache is cleared independently.
        /// </summary>
        private void LayersManagerService_TileLayerRemoved(object sender, LayerEventArgs e)
        {
            if (e.Layer is ITileLayer)
            {
                RemoveLayerData(e.Layer);
            }
            if (e.Layer is IAnnotationLayer)
            {
                mineralogyFiducialDataCache.RemoveParameters(e.Layer);
            }
        }

        private void LayersManagerService_TileLayerReset(object sender, TileLayerEventArgs e)
        {
            RemoveLayerData(e.TileLayer);
        }

        /// <summary>
        /// This will delete the analytics layers data, as well as inform the analytics provider to reset it's 
        /// connection to that data, associated with the Analytics tile layer.
        /// It will only inform the analytics provider, if the analytics layer data exists.
        /// Note:
        /// In case of reset, that analytic layer will be the main layer.
        /// In case of removed, that analytic layer will be a layer in a stack, hence the main layer will not be affected
        /// since analytic layers doesn't support stacks.
        /// </summary>
        /// <param name="analyticsTileLayer">The analytics layer that get removed or reset</param>
        private void RemoveLayerData(ILayer analyticsTileLayer)
        {
            // Deletes the data folder first; the provider is then told to reset only if layer data
            // is still cached, and the layer data is dropped last.
            var dataPath = nanominLayerDataHelper.GetDataPath(analyticsTileLayer);

            if (Directory.Exists(dataPath))
            {
                Directory.Delete(dataPath, true);
            }

            // Checks availability before Current is used, so a missing analytics service skips the
            // reset without failing.
            if (AnalyticsService.IsAvailable && GetLayerData(analyticsTileLayer) != null)
            {
                IAnalyticsDataset dataset = AnalyticsService.Current.GetDataset(analyticsTileLayer, ConfigurationProvider);
                if (dataset != null)
                {
                    dataset.Reset();
                }
            }

            analyticsLayerDataCache.RemoveParameters(analyticsTileLayer);
        }

        public IAnalyticsLayerData GetLayerData(ILayer analyticsTileLayer)
        {
            return analyticsLayerDataCache.GetParameters(analyticsTileLayer);
        }

        /// <summary>
        /// Returns existing data when present, otherwise creates it, so repeated calls yield the
        /// same entry.
        /// </summary>
        public IAnalyticsLayerData CreateLayerData(ILayer analyticsTileLayer)
        {
            IAnalyticsLayerData analyticsLayerData = analyticsLayerDataCache.GetParameters(analyticsTileLayer);
            if (analyticsLayerData == null)
            {
                analyticsLayerData = analyticsLayerDataCache.GetOrCreateParameters(analyticsTileLayer);
            }

            return analyticsLayerData;
        }

        public void OnExportLayer(ITileLayer sourceTileLayer, ITileLayer targetTileLayer, IConfigurationProvider targetProjectConfigurationProvider)
        {
            // A layer without analytics data exports nothing here.
            IAnalyticsLayerData sourceLayerData = GetLayerData(sourceTileLayer);

            if (sourceLayerData == null)
                return;

            // A fresh object is filled so the target never shares the source instance.
            AnalyticsLayerData targetLayerData = new AnalyticsLayerData();
            targetLayerData.CopyFrom(sourceLayerData);

            IAnalyticsDataset analyticsDataset = sourceTileLayer.GetAnalyticsDataset();
            IAnalyticsDataset portableDataset = targetTileLayer.GetAnalyticsDataset(targetProjectConfigurationProvider);
            // The target dataset takes the source's content, then the copied data is given the
            // target dataset's id, so the two projects refer to separate datasets.
            portableDataset.Copy(analyticsDataset);
            targetLayerData.FdiDatasetId = portableDataset.Id;
            targetLayerData.AnalyticsVisibleLayerProperties = AnalyticsVisibleLayerPropertiesService.
                CopyAnalyticsProperties(sourceTileLayer, targetTileLayer);

            // Stored straight into the target project's configuration rather than through this
            // service's caches.
            targetProjectConfigurationProvider.StoreLayerData(PluginIds.AnalyticsPlugin, targetTileLayer, targetLayerData);
        }
        public IMineralogyFiducialLayerData CreateFiducialDataForAnnotationLayer(IAnnotationLayer annotationLayer)
        {
            MineralogyFiducialLayerData mineralogyFiducialData = mineralogyFiducialDataCache.GetParameters(annotationLayer);
            if (mineralogyFiducialData == null)
            {
                mineralogyFiducialData = mineralogyFiducialDataCache.GetOrCreateParameters(annotationLayer);
            }
            return mineralogyFiducialData;
        }

        public IMineralogyFiducialLayerData GetFiducialDataForAnnotationLayer(IAnnotationLayer annotationLayer)
        {
            return mineralogyFiducialDataCache.GetParameters(annotationLayer);
        }
    }
}
