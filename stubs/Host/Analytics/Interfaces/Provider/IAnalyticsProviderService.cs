// Stand-in for the host application's analytics API: not the real product.
using System;

namespace Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider
{
    /// <summary>
    /// The connection to the device behind an analytics provider.
    /// </summary>
    public interface IAnalyticsProviderService
    {
        string ProviderApplicationName { get; }

        bool HasDatasetParameters { get; }

        bool IsQueuingSupported { get; }

        bool IsDatasetCloningSupported { get; }

        ConnectedStatus ConnectedStatus { get; }

        string ConnectedStatusHint { get; }

        event EventHandler ProviderChanged;

        event EventHandler ConnectedStatusChanged;

        event EventHandler ConnectedStatusHintChanged;
    }
}
