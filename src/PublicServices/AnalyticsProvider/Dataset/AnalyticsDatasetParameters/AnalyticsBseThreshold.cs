/*
 * Wraps the BSE threshold dataset parameter, forwarding Value to the FDI parameter and announcing
 * each write through ValueChanged.
 */
using Fdi.Interface.Dataset.Parameters;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset.AnalyticsDatasetParameters;
using System;

namespace Maps.Analytics.Plugin.PublicServices.AnalyticsProvider.Dataset.AnalyticsDatasetParameters
{
    /// <summary>
    /// Analytics wrapper for FDI dataset BSE Threshold Parameters
    /// </summary>
    public class AnalyticsBseThreshold : AnalyticsDatasetParameter, IAnalyticsBseThreshold
    {
        private IBseThreshold BseThreshold => (IBseThreshold)FdiDataSetParameter;
        /// <summary>
        /// The event fires after every write, even when the new value equals the old one. Only
        /// writes made through this wrapper raise it; changes made directly on the FDI parameter do
        /// not.
        /// </summary>
        public double Value { get => BseThreshold.Value; set { BseThreshold.Value = value; ValueChanged?.Invoke(); } }
        public event Action ValueChanged;

        public AnalyticsBseThreshold(IDataSetParameter fdiDataSetParameter) : base(fdiDataSetParameter)
        {
        }
    }
}
