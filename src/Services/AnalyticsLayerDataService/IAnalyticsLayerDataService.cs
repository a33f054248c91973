/*
 * Gets or creates analytics data attached to a layer, and gets or creates mineralogy fiducial data
 * attached to an annotation layer. OnExportLayer handles a tile layer exported into a target layer
 * and receives the target project's configuration provider.
 */
using Maps.Analytics.Plugin.Services.AnalyticsLayerDataService.DataTypes;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.TileLayer.LayerData;

namespace Maps.Analytics.Plugin.Services.AnalyticsLayerDataService
{
    public interface IAnalyticsLayerDataService
    {
        /// <summary>
        /// Gets analytics specific layer data for the given tile layer
        /// </summary>
        IAnalyticsLayerData GetLayerData(ILayer analyticsTileLayer);

        IAnalyticsLayerData CreateLayerData(ILayer analyticsTileLayer);

        IMineralogyFiducialLayerData CreateFiducialDataForAnnotationLayer(IAnnotationLayer annotationLayer);

        IMineralogyFiducialLayerData GetFiducialDataForAnnotationLayer(IAnnotationLayer annotationLayer);

        void OnExportLayer(ITileLayer sourceTileLayer, ITileLayer targetTileLayer, IConfigurationProvider targetProjectConfigurationProvider);
    }
}
