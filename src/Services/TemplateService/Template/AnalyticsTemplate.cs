/*
 * Holds one Analytics template's settings, keyed by a Maps template id, and raises Changed after
 * every property set, even when the new value equals the old one. When the template is in a list
 * assigned through Configuration.Templates, Configuration re-raises that event and
 * ConfigurationService stores the settings, so each property write leads to a store.
 */
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider;
using System;

namespace Maps.Analytics.Plugin.Services.TemplateService.Template
{
    public class AnalyticsTemplate : IAnalyticsTemplate
    {
        /// <summary>
        /// Starts true, so a new template is enabled until a caller turns it off.
        /// </summary>
        private bool isTemplateEnabled = true;
        private Guid mapsTemplateId;
        private bool isAcquisitionEnabled;
        private Guid analyticsDatasetId;
        private string nanominProcessingRecipe;
        private string segmentationSettingsName;

        public bool IsTemplateEnabled
        {
            get => isTemplateEnabled;
            set
            {
                isTemplateEnabled = value;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }
        public Guid AnalyticsDatasetId
        {
            get => analyticsDatasetId;
            set
            {
                analyticsDatasetId = value;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }
        public bool IsAcquisitionEnabled
        {
            get => isAcquisitionEnabled;
            set
            {
                isAcquisitionEnabled = value;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }
        public Guid MapsTemplateId
        {
            get => mapsTemplateId;
            set
            {
                mapsTemplateId = value;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }
        public string NanominProcessingRecipe
        {
            get => nanominProcessingRecipe;
            set
            {
                nanominProcessingRecipe = value;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        public string SegmentationSettingsName
        {
            get => segmentationSettingsName;
            set
            {
                segmentationSettingsName = value;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Only templates already in the list at the time Configuration.Templates is assigned get
        /// subscribed; a template added to that list later is hooked only when the list is assigned
        /// again.
        /// </summary>
        public event EventHandler Changed;
    }
}
