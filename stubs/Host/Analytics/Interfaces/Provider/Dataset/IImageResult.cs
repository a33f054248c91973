// Stand-in for the host application's analytics API: not the real product.
using System.Collections.Generic;

namespace Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset
{
    /// <summary>
    /// One image an acquisition produced for one channel.
    /// </summary>
    public interface IImageResult
    {
        string Path { get; }

        Dictionary<string, string> Metadata { get; }
    }
}
