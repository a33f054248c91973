// Stand-in for the host application's analytics API: not the real product.
namespace Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset.AnalyticsDatasetParameters
{
    /// <summary>
    /// The horizontal field width of a tile image.
    /// </summary>
    public interface IAnalyticsTileImageHFW : IAnalyticsDatasetParameter
    {
        double Value { get; set; }
    }
}
