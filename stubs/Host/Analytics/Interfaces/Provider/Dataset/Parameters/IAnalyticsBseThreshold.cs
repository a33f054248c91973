// Stand-in for the host application's analytics API: not the real product.
using System;

namespace Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset.AnalyticsDatasetParameters
{
    /// <summary>
    /// The BSE threshold (0 to 1) that separates sample from background.
    /// </summary>
    public interface IAnalyticsBseThreshold : IAnalyticsDatasetParameter
    {
        double Value { get; set; }

        event Action ValueChanged;
    }
}
