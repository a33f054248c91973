// Stand-in for the host application's analytics API: not the real product.
namespace Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset
{
    /// <summary>
    /// What a dataset setup found: the tile resolution, and whether the provider is set up.
    /// </summary>
    public interface IAnalyticsSetupResult
    {
        int? ResolutionWidth { get; set; }

        int? ResolutionHeight { get; set; }

        bool IsProviderSetupProperly { get; }
    }
}
