/*
 * Presents the X-ray spacing dataset parameter as an analytics parameter whose Value reads and
 * writes pass straight through to the FDI parameter.
 */
using Fdi.Interface.Dataset.Parameters;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset.AnalyticsDatasetParameters;

namespace Maps.Analytics.Plugin.PublicServices.AnalyticsProvider.Dataset.AnalyticsDatasetParameters
{
    /// <summary>
    /// Analytics wrapper for FDI dataset XRay Spacing Parameters
    /// </summary>
    public class AnalyticsXRaySpacing : AnalyticsDatasetParameter, IAnalyticsXRaySpacing
    {
        /// <summary>
        /// The cast happens on each access, so a wrong parameter type fails when Value is first
        /// used.
        /// </summary>
        private IXRaySpacing Parameter => (IXRaySpacing)FdiDataSetParameter;

        public AnalyticsXRaySpacing(IDataSetParameter fdiDataSetParameter) : base(fdiDataSetParameter)
        {
        }

        public double Value { get => Parameter.Value; set => Parameter.Value = value; }
    }
}
