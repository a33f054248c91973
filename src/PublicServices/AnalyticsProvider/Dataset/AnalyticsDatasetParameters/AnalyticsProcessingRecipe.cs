/*
 * Wraps the processing-recipe parameter. Its Value passes through to the FDI parameter and is the
 * recipe string that decides whether classification is triggered.
 */
using Fdi.Interface.Dataset.Parameters;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset.AnalyticsDatasetParameters;

namespace Maps.Analytics.Plugin.PublicServices.AnalyticsProvider.Dataset.AnalyticsDatasetParameters
{
    /// <summary>
    /// Analytics wrapper for FDI dataset Processing Recipe Parameters
    /// </summary>
    public class AnalyticsProcessingRecipe : AnalyticsDatasetParameter, IAnalyticsProcessingRecipe
    {
        /// <summary>
        /// This typed reference is the same object as the base's FdiDataSetParameter and saves a
        /// cast on each access.
        /// </summary>
        private readonly IProcessingRecipe processingRecipe;
        public string Value { get => processingRecipe.Value; set => processingRecipe.Value = value; }

        public AnalyticsProcessingRecipe(IProcessingRecipe processingRecipe) : base(processingRecipe)
        {
            this.processingRecipe = processingRecipe;
        }
    }
}
