/*
 * Presents the BSE dwell-time dataset parameter as an analytics parameter whose Value reads and
 * writes pass straight through to the wrapped FDI parameter.
 */
using Fdi.Interface.Dataset.Parameters;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset.AnalyticsDatasetParameters;

namespace Maps.Analytics.Plugin.PublicServices.AnalyticsProvider.Dataset.AnalyticsDatasetParameters
{
    /// <summary>
    /// Analytics wrapper for FDI dataset BSE Dwell Time Parameters
    /// </summary>
    public class AnalyticsBseDwellTime : AnalyticsDatasetParameter, IAnalyticsBseDwellTime
    {
        /// <summary>
        /// The cast happens on each access, so a wrong parameter type fails when Value is first
        /// used, not in the constructor.
        /// </summary>
        private IBseDwellTime BseDwellTime => (IBseDwellTime)FdiDataSetParameter;
        public double Value { get => BseDwellTime.Value; set => BseDwellTime.Value = value; }

        public AnalyticsBseDwellTime(IDataSetParameter fdiDataSetParameter) : base(fdiDataSetParameter)
        {
        }
    }
}
