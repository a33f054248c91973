// Stand-in for the host application's analytics API: not the real product.
// Namespaces that src imports but takes no type from; each holds one internal marker so that
// it exists.
namespace Maps.Plugins.Interfaces.Analytics
{
    internal static class NamespaceMarker
    {
    }
}

namespace Maps.Plugins.Interfaces.Services.AnalyticsService.Profiles
{
    internal static class NamespaceMarker
    {
    }
}

namespace Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.TileLayer.Segmentation
{
    internal static class NamespaceMarker
    {
    }
}

namespace Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.TileLayer.Template
{
    internal static class NamespaceMarker
    {
    }
}
