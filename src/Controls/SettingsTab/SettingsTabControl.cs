using Maps.Analytics.Plugin.Controls.Contracts;
using Maps.Analytics.Plugin.Controls.SetupTab;
using Maps.Analytics.Plugin.Properties;
using Maps.Analytics.Plugin.Services;
using Maps.Analytics.Plugin.Services.ApplySettingsService;
using Maps.Common.Services;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Controls;
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Maps.Analytics.Plugin.Controls.SettingsTab
{
    /// <summary>
    /// A settings control which appears in the plugin settings tab.  This is usually used for things which are user configurable and not saved in the document.
    /// </summary>
    class SettingsTabControl : ISettingsTabControl
    {
        /// <summary>
        /// Resolved on each access; the Changed subscription in the constructor is never removed.
        /// </summary>
        IApplySettingsService applySettings { get { return AnalyticsServices.GetService<IApplySettingsService>(); } }

        /// <summary>
        /// Created once per instance, with its view model, when the control is constructed.
        /// </summary>
        public Control Control { get; } = new AnalyticsSettingsView { DataContext = new AnalyticsSettingsViewModel() };

        public SettingsTabControl()
        {
            applySettings.Changed += ApplySettingsChanged;
        }

        private void ApplySettingsChanged(object sender, EventArgs e)
        {
            // Forwards any settings change so the host can re-query IsValid and IsDirty.
            AreSettingsChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The guid of the plugin
        /// </summary>
        public Guid PluginGuid => PluginIds.AnalyticsPlugin;

        /// <summary>
        /// Returns true if settings are valid, false otherwise.
        /// </summary>
        public bool IsValid => applySettings.IsValid;

        /// <summary>
        /// returns true if the settings have been modified.
        /// </summary>
        public bool IsDirty => applySettings.IsDirty;

        /// <summary>
        /// returns the header of the setting page.
        /// </summary>
        public string Header => "Analytics";

        /// <summary>
        /// Applies the settings
        /// </summary>
        public IList<ApplySettingsResult> Apply()
        {
                // Apply always yields exactly one result, from the single settings service.
                return new List<ApplySettingsResult> { applySettings.Apply() };
        }

        public event EventHandler AreSettingsChanged;

        /// <summary>
        /// Settings here are not held in the document, so there is nothing to import or refresh.
        /// </summary>
        public void ImportSettings()
        {
            //no op
           
        }

        public void RefreshSettings()
        {
            //no op
         
        }
    }
}
