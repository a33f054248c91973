/*
 * Wraps the FDI dwell-time parameter and keeps a typed reference to it, so Value reads and writes
 * go straight to the FDI object without a cast.
 */
using Fdi.Interface.Dataset.Parameters;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset.AnalyticsDatasetParameters;

namespace Maps.Analytics.Plugin.PublicServices.AnalyticsProvider.Dataset.AnalyticsDatasetParameters
{
    /// <summary>
    /// Analytics wrapper for FDI dataset Dwell Time Parameters
    /// </summary>
    public class AnalyticsDwellTime : AnalyticsDatasetParameter, IAnalyticsDwellTime
    {
        /// <summary>
        /// This is the same object the base holds as FdiDataSetParameter; the typed copy only
        /// avoids casting on each access.
        /// </summary>
        private readonly IDwellTime fdiDwellTime;
        public double Value { get => fdiDwellTime.Value; set => fdiDwellTime.Value = value; }

        public AnalyticsDwellTime(IDwellTime fdiDwellTime) : base(fdiDwellTime)
        {
            this.fdiDwellTime = fdiDwellTime;
        }
    }
}
