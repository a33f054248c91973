/*
 * Mutable name and file path pair for one extra file attached to an image result.
 */
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset;
using System.Windows.Controls;

namespace Maps.Analytics.Plugin.PublicServices.AnalyticsProvider.Dataset
{
    public class AnalyticsResultFile : IResultFile
    {
        public string Name { get; set; }
        public string File { get; set; }
    }
}
