namespace Maps.Analytics.Plugin.PublicServices.AnalyticsProvider.Dataset
{
    using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset.AnalyticsDatasetParameters;

    using Fdi.Interface.v1.Dataset.Parameters;

    /// <summary>
    /// Represents an accessor for a particular analytics dataset's grain size paramet value
    /// </summary>
    public class AnalyticsGrainSize : AnalyticsDatasetParameter, IAnalyticsGrainSize
    {
        /// <summary>
        /// Gets the underlying FDI grain size parameter.
        /// </summary>
        private IGrainSize grainSize => (IGrainSize)this.FdiDataSetParameter;

        /// <summary>
        /// Gets or sets the dataset's grain size.
        /// </summary>
        public double Value
        {
            // The IGrainSize cast runs on every get and set, so a wrong parameter type only fails
            // when the value is first used.
            get => this.grainSize.Value;
            set => this.grainSize.Value = value;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AnalyticsGrainSize"/> class.
        /// </summary>
        /// <param name="FdiDataSetParameter">The FDI DataSet grain size parameter.</param>
        public AnalyticsGrainSize(IDataSetParameter FdiDataSetParameter) : base(FdiDataSetParameter)
        {
        }
    }
}
