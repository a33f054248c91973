// Stand-in for the host application's analytics API: not the real product.
namespace Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider
{
    /// <summary>
    /// Health of an analytics provider as the host shows it.
    /// </summary>
    public enum AnalyticsHealthStatus
    {
        /// <summary>No provider device is available.</summary>
        Disabled,

        Connecting,

        Connected,

        /// <summary>The provider failed to connect.</summary>
        Disconnected
    }
}
