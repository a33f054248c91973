// Stand-in for the host application's analytics API: not the real product.
using System;

namespace Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset.AnalyticsDatasetParameters
{
    /// <summary>
    /// The id of the dataset in an outside system.
    /// </summary>
    public interface IAnalyticsExternalDatasetId : IAnalyticsDatasetParameter
    {
        Guid Value { get; set; }
    }
}
