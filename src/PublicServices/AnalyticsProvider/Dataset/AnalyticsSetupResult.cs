/*
 * Mutable result of dataset setup. IsProviderSetupProperly starts true, so a result counts as
 * properly set up unless something sets it false.
 */
using Fei.Types;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset;

namespace Maps.Analytics.Plugin.PublicServices.AnalyticsProvider.Dataset
{
    public class AnalyticsSetupResult : IAnalyticsSetupResult
    {
        public int? ResolutionWidth { get; set; }
        public int? ResolutionHeight { get; set; }
        public Dwell DwellTime { get; set; }
        public bool IsProviderSetupProperly { get; set; } = true;
    }
}
