/*
 * Keeps Analytics templates in the Templates list of the configuration service's Configuration,
 * looked up by Maps template id. Creating a template replaces any entry with the same id and
 * reassigns the list, which hooks each template's Changed and raises Configuration.Changed.
 * Updating an existing template goes through its setters, each of which triggers that same event
 * chain.
 */
using Maps.Analytics.Plugin.Services.TemplateService.Template;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset;
using System;
using System.Linq;

namespace Maps.Analytics.Plugin.Services.TemplateService
{
    /// <summary>
    /// Provides centralized access to Analytics templates.
    /// </summary>
    public class TemplateService : ITemplateService
    {
        /// <summary>
        /// Gets configuration provider.
        /// </summary>
        private ConfigurationService.IConfigurationService configurationService => AnalyticsServices.Get<ConfigurationService.IConfigurationService>();

        /// <summary>
        /// Single throws when no template, or more than one, has this id; call HasTemplate first
        /// when the id may be absent.
        /// </summary>
        public IAnalyticsTemplate GetTemplate(Guid mapsTemplateId)
        {
            return configurationService.Configuration.Templates.Single(i => i.MapsTemplateId == mapsTemplateId);
        }

        public bool HasTemplate(Guid mapsTemplateId)
        {
            return configurationService.Configuration.Templates.Any(i => i.MapsTemplateId == mapsTemplateId);
        }

        public IAnalyticsTemplate CreateTemplate(Guid mapsTemplateId, IAnalyticsDataset analyticsDataset)
        {
            // These setters raise Changed, but the template is not in the list yet, so nothing is
            // stored until AddAndSaveTemplate runs.
            var template = new AnalyticsTemplate
            {
                MapsTemplateId = mapsTemplateId,
                AnalyticsDatasetId = analyticsDataset.Id,
                IsAcquisitionEnabled = analyticsDataset.IsAcquisitionEnabled,
                NanominProcessingRecipe = analyticsDataset.NanominProcessingRecipe,
                SegmentationSettingsName = analyticsDataset.SegmentationSettingsName
            };

            AddAndSaveTemplate(template);

            return template;
        }

        public void SaveTemplate(Guid mapsTemplateId, IAnalyticsDataset analyticsDataset)
        {
            var templates = configurationService.Configuration.Templates;

            var template = templates.FirstOrDefault(t => t.MapsTemplateId == mapsTemplateId);
            if (template == null)
            {
                var newTemplate = CreateTemplate(mapsTemplateId, analyticsDataset);
                // This runs after CreateTemplate has added and hooked the template, so the write
                // raises Configuration.Changed once more, though the value was already true by
                // default.
                newTemplate.IsTemplateEnabled = true;
            }
            else
            {
                template.AnalyticsDatasetId = analyticsDataset.Id;
                template.IsAcquisitionEnabled = analyticsDataset.IsAcquisitionEnabled;
                template.NanominProcessingRecipe = analyticsDataset.NanominProcessingRecipe;
                template.SegmentationSettingsName = analyticsDataset.SegmentationSettingsName;
            }
        }

        private void AddAndSaveTemplate(AnalyticsTemplate newTemplate)
        {
            var templates = configurationService.Configuration.Templates;
            var tpl = templates.FirstOrDefault(t => t.MapsTemplateId == newTemplate.MapsTemplateId);
            if (tpl != null)
            {
                templates.Remove(tpl);
            }

            templates.Add(newTemplate);

            // Assigning the same list instance is still needed: the setter rehooks every template,
            // including the new one, and raises Changed so the list is stored.
            configurationService.Configuration.Templates = templates;
        }
    }
}
