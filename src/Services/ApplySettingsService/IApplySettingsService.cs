using Maps.Analytics.Plugin.Services.FdiDiscoveryService.FdiDefinitionModel;
using Maps.Plugins.Interfaces;
using System;

namespace Maps.Analytics.Plugin.Services.ApplySettingsService
{
    /// <summary>
    /// A service which holds the setting properties and applies them
    /// </summary>
    public interface IApplySettingsService
    {
        FdiDefinition SelectedFdiDefinition { get; set; }
        /// <summary>
        /// Opacity value the settings hold as the default for additive display.
        /// </summary>
        double DefaultAdditiveOpacity { get; set; }

        /// <summary>
        /// Raised for any property change, including a change of the selected FDI definition, which
        /// also has its own event.
        /// </summary>
        event EventHandler Changed; // when any settings changes
        event EventHandler SelectedFdiDefinitionChanged;

        /// <summary>
        /// Indicates that the properties stored in this service are correct and can be applied.
        /// </summary>
        bool IsValid { get; }

        /// <summary>
        /// Indicates whether the properties in this service have changed from the last time they were applied
        /// </summary>
        bool IsDirty { get; }

        /// <summary>
        /// Applies the properties stored in this service
        /// </summary>
        /// <returns></returns>
        ApplySettingsResult Apply();
    }
}
