/*
 * Wraps the external dataset id parameter, forwarding the Guid Value to the FDI parameter on each
 * read and write.
 */
using Fdi.Interface.Dataset.Parameters;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset.AnalyticsDatasetParameters;
using System;

namespace Maps.Analytics.Plugin.PublicServices.AnalyticsProvider.Dataset.AnalyticsDatasetParameters
{
    /// <summary>
    /// Analytics wrapper for FDI dataset ExternalDatasetId Parameters
    /// </summary>
    public class AnalyticsExternalDatasetId : AnalyticsDatasetParameter, IAnalyticsExternalDatasetId
    {
        private IExternalDatasetId ExternalDatasetId => (IExternalDatasetId)FdiDataSetParameter;
        /// <summary>
        /// The value is cast on every access and no change event is raised, so listeners learn
        /// nothing of writes made here.
        /// </summary>
        public Guid Value { get => ExternalDatasetId.Value; set { ExternalDatasetId.Value = value; } }

        public AnalyticsExternalDatasetId(IDataSetParameter fdiDataSetParameter) : base(fdiDataSetParameter)
        {
        }
    }
}
