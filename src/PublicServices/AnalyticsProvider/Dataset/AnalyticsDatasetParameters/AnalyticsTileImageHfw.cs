/*
 * Presents the tile-image HFW dataset parameter as an analytics parameter whose Value reads and
 * writes pass straight through to the FDI parameter.
 */
using Fdi.Interface.Dataset.Parameters;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset.AnalyticsDatasetParameters;

namespace Maps.Analytics.Plugin.PublicServices.AnalyticsProvider.Dataset.AnalyticsDatasetParameters
{
    /// <summary>
    /// Analytics wrapper for FDI dataset Tile Image HFW Parameters
    /// </summary>
    public class AnalyticsTileImageHfw : AnalyticsDatasetParameter, IAnalyticsTileImageHFW
    {
        /// <summary>
        /// The cast happens on each access, so a wrong parameter type fails when Value is first
        /// used.
        /// </summary>
        private ITileImageHFW TileImageHfw => (ITileImageHFW)FdiDataSetParameter;
        public double Value { get => TileImageHfw.Value; set => TileImageHfw.Value = value; }

        public AnalyticsTileImageHfw(IDataSetParameter fdiDataSetParameter) : base(fdiDataSetParameter)
        {
        }
    }
}
