namespace Maps.Analytics.Plugin.PublicServices.AnalyticsProvider.Dataset
{
    using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset.AnalyticsDatasetParameters;

    using Fdi.Interface.v1.Dataset.Parameters;

    /// <summary>
    /// Represents an accessor for a particular analytics dataset's BseThreshold parameter value
    /// </summary>
    public class AnalyticsBseThreshold : AnalyticsDatasetParameter, IAnalyticsBseThreshold
    {
        /// <summary>
        /// Gets the underlying FDI BseThreshold parameter.
        /// </summary>
        private IBseThreshold bseThreshold => (IBseThreshold)this.FdiDataSetParameter;

        /// <summary>
        /// Gets or sets the BseThreshold value.
        /// </summary>
        public double Value
        {
            // Reads and writes go straight to the FDI parameter; nothing is cached here, so the
            // value is always current.
            get => bseThreshold.Value;
            set => bseThreshold.Value = value;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AnalyticsBseThreshold"/> class.
        /// </summary>
        /// <param name="FdiDataSetParameter">The FDI Data Set BseThreshold parameter.</param>
        public AnalyticsBseThreshold(IDataSetParameter FdiDataSetParameter) : base(FdiDataSetParameter)
        {
        }
    }
}
