// Stand-in for the host application's analytics API: not the real product.
using System;

namespace Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset
{
    /// <summary>
    /// A group of channels (a quantification mode) of a dataset.
    /// </summary>
    public interface IAnalyticsChannelGroup
    {
        string DisplayName { get; }

        Guid Guid { get; }
    }
}
