using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider;

namespace Maps.Analytics.Plugin.PublicServices.AnalyticsProvider
{
    /// <summary>
    /// The analytics provider backed by Velox.
    /// </summary>
    public interface IVeloxAnalyticsProvider : IAnalyticsProvider
    {
    }
}
