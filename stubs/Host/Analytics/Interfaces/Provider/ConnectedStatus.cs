// Stand-in for the host application's analytics API: not the real product.
namespace Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider
{
    /// <summary>
    /// Connection state of an analytics provider service.
    /// </summary>
    public enum ConnectedStatus
    {
        /// <summary>No provider is selected.</summary>
        Disabled,

        /// <summary>The provider is selected and its state is being settled.</summary>
        Connecting,

        Connected,

        /// <summary>The provider failed to connect.</summary>
        Disconnected
    }
}
