// Stand-in for the host application's analytics API: not the real product.
using System;

namespace Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset.AnalyticsDatasetParameters
{
    /// <summary>
    /// One parameter of an analytics dataset, with its availability and validity.
    /// </summary>
    public interface IAnalyticsDatasetParameter
    {
        bool IsAvailable { get; }

        event EventHandler IsAvailableChanged;

        bool IsValid { get; }

        event EventHandler IsValidChanged;

        string IsValidHint { get; }

        event EventHandler IsValidHintChanged;
    }
}
