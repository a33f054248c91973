namespace Maps.Analytics.Plugin.PublicServices.AnalyticsProvider.Dataset
{
    using Fdi.Interface.v1.Dataset.Parameters;

    using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset.AnalyticsDatasetParameters;

    /// <summary>
    /// Represents an accessor for a particular analytics dataset's Dwell Time parameter value
    /// </summary>
    public class AnalyticsDwellTime : AnalyticsDatasetParameter, IAnalyticsDwellTime
    {
        /// <summary>
        /// Kept as a typed field from the constructor argument, so no cast is needed on access,
        /// unlike the other wrappers.
        /// </summary>
        private readonly IDwellTime fdiDwellTime;

        /// <summary>
        /// Gets or sets the DwellTime value
        /// </summary>
        public double Value
        {
            get => this.fdiDwellTime.Value;
            set => this.fdiDwellTime.Value = value;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AnalyticsDwellTime"/> class.
        /// </summary>
        /// <param name="fdiDwellTime">Fdi DwellTime</param>
        public AnalyticsDwellTime(IDwellTime fdiDwellTime) : base(fdiDwellTime)
        {
            // Holds the same object the base class holds, so its value and its events always refer
            // to the same parameter.
            this.fdiDwellTime = fdiDwellTime;
        }
    }
}
