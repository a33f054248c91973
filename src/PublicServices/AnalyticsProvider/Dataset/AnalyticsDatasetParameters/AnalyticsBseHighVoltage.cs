/*
 * Presents the BSE high-voltage dataset parameter as an analytics parameter whose Value reads and
 * writes pass straight through to the wrapped FDI parameter.
 */
using Fdi.Interface.Dataset.Parameters;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset.AnalyticsDatasetParameters;

namespace Maps.Analytics.Plugin.PublicServices.AnalyticsProvider.Dataset.AnalyticsDatasetParameters
{
    /// <summary>
    /// Analytics wrapper for FDI dataset BSE High Voltage Parameters
    /// </summary>
    public class AnalyticsBseHighVoltage : AnalyticsDatasetParameter, IAnalyticsBseHighVoltage
    {
        /// <summary>
        /// The cast happens on each access, so a wrong parameter type fails when Value is first
        /// used, not in the constructor.
        /// </summary>
        private IBseHighVoltage BseHighVoltage => (IBseHighVoltage)FdiDataSetParameter;
        public double Value { get => BseHighVoltage.Value; set => BseHighVoltage.Value = value; }

        public AnalyticsBseHighVoltage(IDataSetParameter fdiDataSetParameter) : base(fdiDataSetParameter)
        {
        }
    }
}
