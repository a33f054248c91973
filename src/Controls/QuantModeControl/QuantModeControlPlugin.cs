/*
 * Registers the quantification mode selection panel as a layer visualization edit control, with a
 * header, a UI position and one control bound to a new QuantModeSelectionViewModel.
 */
using System;
using System.Windows.Controls;
using Maps.Analytics.Plugin.Properties;
using Maps.Analytics.Plugin.Services;
using Maps.Analytics.Plugin.Services.AnalyticsLayerDataService;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Controls;

namespace Maps.Analytics.Plugin.Controls.QuantModeControl
{
    public class QuantModeControlPlugin : IVisibleLayerVisualizationEditControl
    {
        private IAnalyticsLayerDataService analyticsLayerDataService => AnalyticsServices.Get<IAnalyticsLayerDataService>();
        public Guid PluginGuid => PluginIds.AnalyticsPlugin;
        public string Header => "Quantification Mode Selection";
        public int RequestedPositionInUi => 0;
        /// <summary>
        /// The parameter is already typed IVisibleLayer, so the pattern test returns true for any
        /// non-null item and false only for null.
        /// </summary>
        public bool CanServe(IVisibleLayer item)
        {
            if (item is IVisibleLayer)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// The initializer runs once per plugin instance, so every get returns the same control and
        /// view model.
        /// </summary>
        public Control Control { get; } = new QuantModeSelectionControl() { DataContext = new QuantModeSelectionViewModel() };
    }
}
