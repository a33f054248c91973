/*
 * Puts an Analytics tab into the tile layer edit UI through MEF. With CreationPolicy.Shared, one
 * instance is exported, so its lazily built view and view model are reused for every layer the tab
 * serves.
 */
using System.ComponentModel.Composition;
using Maps.Common.Services;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Controls;
using Maps.Plugins.Interfaces.Services.AnalyticsService;

namespace Maps.Analytics.Plugin.Controls.SetupTab
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(ITileLayerMainEditControl))]
    public class SetupTabControl : ITileLayerMainEditControl
    {
        private System.Windows.Controls.Control control;
        /// <summary>
        /// The service is looked up from MapsServices on every access, not cached.
        /// </summary>
        private IAnalyticsService AnalyticsService => MapsServices.GetService<IAnalyticsService>();
        public System.Guid PluginGuid => Properties.PluginIds.AnalyticsPlugin;

        public System.Windows.Controls.Control Control
        {
            get
            {
                if (control == null)
                    control = new SetupTabView() {DataContext = new SetupTabViewModel()};

                return control;
            }
        }

        /// <summary>
        /// A layer is served only when the analytics service is available at all and also reports
        /// support for that particular layer.
        /// </summary>
        public bool CanServe(ITileLayer tileLayer) => AnalyticsService.IsAvailable &&
                                                      AnalyticsService.AnalyticsAvailableForLayer(tileLayer);

        public string Header { get; } = "Analytics";

        public string HeaderImageResourceString { get; } = "microscopy.eds.img";

        public int RequestedPositionInUi { get; } = 90;
    }
}
