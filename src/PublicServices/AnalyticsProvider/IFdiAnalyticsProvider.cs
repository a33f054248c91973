using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider;

namespace Maps.Analytics.Plugin.PublicServices.AnalyticsProvider
{
    /// <summary>
    /// The analytics provider backed by the selected FDI.
    /// </summary>
    public interface IFdiAnalyticsProvider : IAnalyticsProvider
    {
    }
}
