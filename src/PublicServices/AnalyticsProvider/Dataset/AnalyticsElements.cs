namespace Maps.Analytics.Plugin.PublicServices.AnalyticsProvider.Dataset
{
    using System.Collections.Generic;
    using System.Linq;

    using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset.AnalyticsDatasetParameters;

    using Fdi.Interface.v1.Dataset.Parameters;

    /// <summary>
    /// Represents an accessor for a particular analytics dataset's Elements parameter value
    /// </summary>
    public class AnalyticsElements : AnalyticsDatasetParameter, IAnalyticsElements
    {
        /// <summary>
        /// Gets the underlying FDI Elements parameter.
        /// </summary>
        private IElements parameter => (IElements)this.FdiDataSetParameter;

        /// <summary>
        /// Initializes a new instance of the <see cref="AnalyticsElements"/> class.
        /// </summary>
        /// <param name="fdiElements">The FDI data set Elements parameter.</param>
        public AnalyticsElements(IElements fdiElements) : base(fdiElements)
        {
        }

        /// <summary>
        /// Sets the elements as value for the dataset.
        /// </summary>
        /// <param name="elements">The elements.</param>
        public void SetElements(List<string> elements)
        {
            // The caller's list is passed on unchanged; whatever the FDI parameter does with it,
            // including null or duplicate entries, applies here.
            this.parameter.SetElements(elements);
        }

        /// <summary>
        /// Gets the elements.
        /// </summary>
        /// <returns>The elements of the dataset.</returns>
        public List<string> GetElements()
        {
            // ToList returns a new list, so changes the caller makes do not reach the dataset; use
            // SetElements to write.
            return this.parameter.GetElements().ToList();
        }
    }
}
