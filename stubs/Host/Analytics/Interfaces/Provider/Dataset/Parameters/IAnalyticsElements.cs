// Stand-in for the host application's analytics API: not the real product.
using System.Collections.Generic;

namespace Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset.AnalyticsDatasetParameters
{
    /// <summary>
    /// The elements the analysis looks for.
    /// </summary>
    public interface IAnalyticsElements : IAnalyticsDatasetParameter
    {
        List<string> GetElements();

        void SetElements(List<string> elements);
    }
}
