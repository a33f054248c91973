// Stand-in for the host application's analytics API: not the real product.
using System;

namespace Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider
{
    /// <summary>
    /// Analytics settings kept with a host tile-set template.
    /// </summary>
    public interface IAnalyticsTemplate
    {
        bool IsTemplateEnabled { get; set; }

        Guid AnalyticsDatasetId { get; set; }

        bool IsAcquisitionEnabled { get; set; }

        Guid MapsTemplateId { get; set; }

        string SegmentationSettingsName { get; set; }
    }
}
