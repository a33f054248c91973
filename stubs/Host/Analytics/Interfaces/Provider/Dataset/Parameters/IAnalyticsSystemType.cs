// Stand-in for the host application's analytics API: not the real product.
namespace Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset.AnalyticsDatasetParameters
{
    /// <summary>
    /// The type of the analytics system.
    /// </summary>
    public interface IAnalyticsSystemType : IAnalyticsDatasetParameter
    {
        string Value { get; set; }
    }
}
