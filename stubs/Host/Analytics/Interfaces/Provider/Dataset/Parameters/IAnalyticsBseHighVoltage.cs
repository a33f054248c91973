// Stand-in for the host application's analytics API: not the real product.
namespace Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset.AnalyticsDatasetParameters
{
    /// <summary>
    /// The high voltage of the BSE image.
    /// </summary>
    public interface IAnalyticsBseHighVoltage : IAnalyticsDatasetParameter
    {
        double Value { get; set; }
    }
}
