namespace Maps.Analytics.Plugin.PublicServices.AnalyticsProvider.Dataset
{
    using System.Collections.Generic;

    using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset.AnalyticsDatasetParameters;

    using Fdi.Interface.v1.Dataset.Parameters;

    /// <summary>
    /// Represents an accessor for a particular analytics dataset's Acquisition Mode parameter value
    /// </summary>
    public class AnalyticsAcquisitionMode : AnalyticsDatasetParameter, IAnalyticsAcquisitionMode
    {
        /// <summary>
        /// The cast is done on every access; a base parameter that is not an IAcquisitionMode
        /// throws InvalidCastException only when first used, not during construction.
        /// </summary>
        private IAcquisitionMode parameter => (IAcquisitionMode)FdiDataSetParameter;

        /// <summary>
        /// Gets or sets the current AcquisitionMode value
        /// </summary>
        public string Value
        {
            get => this.parameter.Value;
            set => this.parameter.Value = value;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AnalyticsAcquisitionMode"/> class.
        /// </summary>
        /// <param name="FdiDataSetParameter">FDI DataSet AcquisitionMode parameter</param>
        public AnalyticsAcquisitionMode(IDataSetParameter FdiDataSetParameter) : base(FdiDataSetParameter) { }

        /// <summary>
        /// Returns a list of available acquisition modes
        /// </summary>
        /// <returns>List of available acquisition modes</returns>
        public IList<string> GetAvailableAcquisitionModes()
        {
            // Delegates straight to the FDI parameter, so the list comes from it and is not copied
            // here.
            return this.parameter.GetAvailableAcquisitionModes();
        }
    }
}
