// Stand-in for the host application's analytics API: not the real product.
namespace Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset.AnalyticsDatasetParameters
{
    /// <summary>
    /// The grain size the analysis expects.
    /// </summary>
    public interface IAnalyticsGrainSize : IAnalyticsDatasetParameter
    {
        double Value { get; set; }
    }
}
