/*
 * Declares a store of analytics templates keyed by a Maps template Guid, where each template is
 * built from an analytics dataset.
 */
using System;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset;

namespace Maps.Analytics.Plugin.Services.TemplateService
{
    public interface ITemplateService
    {
        IAnalyticsTemplate CreateTemplate(Guid mapsTemplateId, IAnalyticsDataset analyticsDataset);
        /// <summary>
        /// Takes the same arguments as CreateTemplate but returns nothing.
        /// </summary>
        void SaveTemplate(Guid mapsTemplateId, IAnalyticsDataset analyticsDataset);
        IAnalyticsTemplate GetTemplate(Guid mapsTemplateId);
        bool HasTemplate(Guid mapsTemplateId);
    }
}
