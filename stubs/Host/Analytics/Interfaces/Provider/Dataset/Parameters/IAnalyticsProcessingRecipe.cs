// Stand-in for the host application's analytics API: not the real product.
namespace Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset.AnalyticsDatasetParameters
{
    /// <summary>
    /// The processing recipe the analysis runs.
    /// </summary>
    public interface IAnalyticsProcessingRecipe : IAnalyticsDatasetParameter
    {
        string Value { get; set; }
    }
}
