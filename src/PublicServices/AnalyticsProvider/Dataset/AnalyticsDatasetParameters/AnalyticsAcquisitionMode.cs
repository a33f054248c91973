/*
 * Exposes an acquisition-mode dataset parameter through the analytics interface by casting the
 * wrapped FDI parameter and forwarding reads, writes and the available-mode list to it.
 */
using Fdi.Interface.Dataset.Parameters;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset.AnalyticsDatasetParameters;
using System.Collections.Generic;

namespace Maps.Analytics.Plugin.PublicServices.AnalyticsProvider.Dataset.AnalyticsDatasetParameters
{
    /// <summary>
    /// Analytics wrapper for FDI dataset Acquisition Mode Parameters
    /// </summary>
    public class AnalyticsAcquisitionMode : AnalyticsDatasetParameter, IAnalyticsAcquisitionMode
    {
        /// <summary>
        /// The cast runs on every access, so a wrapped parameter of another type fails on first use
        /// rather than in the constructor.
        /// </summary>
        private IAcquisitionMode Parameter => (IAcquisitionMode)FdiDataSetParameter;
        public string Value { get => Parameter.Value; set => Parameter.Value = value; }

        public AnalyticsAcquisitionMode(IDataSetParameter fdiDataSetParameter) : base(fdiDataSetParameter)
        {
        }

        /// <summary>
        /// Returns the FDI parameter's list as it is given; no copy is made here.
        /// </summary>
        public IList<string> GetAvailableAcquisitionModes()
        {
            return Parameter.GetAvailableAcquisitionModes();
        }
    }
}
