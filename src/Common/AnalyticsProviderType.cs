/*
 * Lists provider kinds; None is first, so it is the default value.
 */
namespace Maps.Analytics.Plugin.Common
{
    public enum AnalyticsProviderType
    {
        None,
        Bruker,
        Simulator,
        Velox,
    }
}
