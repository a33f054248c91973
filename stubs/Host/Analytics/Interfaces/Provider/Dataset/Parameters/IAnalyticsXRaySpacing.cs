// Stand-in for the host application's analytics API: not the real product.
namespace Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset.AnalyticsDatasetParameters
{
    /// <summary>
    /// The spacing of the X-ray measurement points.
    /// </summary>
    public interface IAnalyticsXRaySpacing : IAnalyticsDatasetParameter
    {
        double Value { get; set; }
    }
}
