/*
 * Presents the grain-size dataset parameter as an analytics parameter whose Value reads and writes
 * pass straight through to the FDI parameter.
 */
using Fdi.Interface.Dataset.Parameters;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset.AnalyticsDatasetParameters;

namespace Maps.Analytics.Plugin.PublicServices.AnalyticsProvider.Dataset.AnalyticsDatasetParameters
{
    /// <summary>
    /// Analytics wrapper for FDI dataset Grain Size Parameters
    /// </summary>
    public class AnalyticsGrainSize : AnalyticsDatasetParameter, IAnalyticsGrainSize
    {
        /// <summary>
        /// The cast happens on each access, so a wrong parameter type fails when Value is first
        /// used.
        /// </summary>
        private IGrainSize GrainSize => (IGrainSize)FdiDataSetParameter;
        public double Value { get => GrainSize.Value; set => GrainSize.Value = value; }

        public AnalyticsGrainSize(IDataSetParameter fdiDataSetParameter) : base(fdiDataSetParameter)
        {
        }
    }
}
