// Stand-in for the host application's analytics API: not the real product.
namespace Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset.AnalyticsDatasetParameters
{
    /// <summary>
    /// The dwell time of the analytics acquisition.
    /// </summary>
    public interface IAnalyticsDwellTime : IAnalyticsDatasetParameter
    {
        double Value { get; set; }
    }
}
