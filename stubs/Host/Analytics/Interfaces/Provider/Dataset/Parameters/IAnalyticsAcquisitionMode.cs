// Stand-in for the host application's analytics API: not the real product.
using System.Collections.Generic;

namespace Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset.AnalyticsDatasetParameters
{
    /// <summary>
    /// The acquisition mode, one of the modes the provider offers.
    /// </summary>
    public interface IAnalyticsAcquisitionMode : IAnalyticsDatasetParameter
    {
        string Value { get; set; }

        IList<string> GetAvailableAcquisitionModes();
    }
}
