namespace Maps.Analytics.Plugin.PublicServices.AnalyticsProvider.Dataset
{
    using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset.AnalyticsDatasetParameters;

    using Fdi.Interface.v1.Dataset.Parameters;

    /// <summary>
    /// Represents an accessor for a particular analytics dataset's XRaySpacing parameter value
    /// </summary>
    public class AnalyticsXRaySpacing : AnalyticsDatasetParameter, IAnalyticsXRaySpacing
    {
        /// <summary>
        /// Cast on each access; the constructor accepts any IDataSetParameter, so the type is only
        /// checked at first use.
        /// </summary>
        private IXRaySpacing parameter => (IXRaySpacing)this.FdiDataSetParameter;

        /// <summary>
        /// Initializes a new instance of the <see cref="AnalyticsXRaySpacing"/> class.
        /// </summary>
        /// <param name="FdiDataSetParameter">FDI DataSet XRaySpacing parameter</param>
        public AnalyticsXRaySpacing(IDataSetParameter FdiDataSetParameter) : base(FdiDataSetParameter)
        {
        }

        /// <summary>
        /// Gets or sets the current XRaySpacing value
        /// </summary>
        public double Value
        {
            // Getting and setting go straight through to the FDI parameter with no local copy.
            get => this.parameter.Value;
            set => this.parameter.Value = value;
        }
    }
}
