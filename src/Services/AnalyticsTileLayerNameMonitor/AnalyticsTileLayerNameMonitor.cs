/*
 * Tracks the display name of whichever tile layer is current in the selection service and asks the
 * database service to synchronize that name each time it changes. The constructor subscribes to
 * current-layer changes. Each change moves a single rename subscription from the old tile layer to
 * the new one. Renames are forwarded only while the Mineralogy license is activated. Services are
 * looked up on every access rather than held.
 */
using Maps.Analytics.Plugin.Services.NanominDatabaseService;
using Maps.Licensing.Interfaces;
using Maps.Plugins.Interfaces;
using System;

namespace Maps.Analytics.Plugin.Services.AnalyticsTileLayerNameMonitor
{
    public class AnalyticsTileLayerNameMonitor
    {
        private INanominDatabaseService nanominDatabaseService => Maps.Analytics.Plugin.Services.AnalyticsServices.Get<INanominDatabaseService>();

        private Maps.Plugins.Interfaces.Services.ISelectionService selectionService => AnalyticsServices.Get<Maps.Plugins.Interfaces.Services.ISelectionService>();

        /// <summary>
        /// The one tile layer whose DisplayNameChanged is subscribed, or null when the current
        /// layer is not a tile layer.
        /// </summary>
        private ITileLayer previousTileLayer;

        private bool IsMineralogyLicensed =>
            AnalyticsServices.Get<ILicenseService>().GetLicense(LicenseOptionName.Mineralogy).IsActivated;

        public AnalyticsTileLayerNameMonitor()
        {
            this.selectionService.CurrentLayerChanged += this.SelectionServiceOnCurrentLayerChanged;
        }

        private void SelectionServiceOnCurrentLayerChanged(object sender, EventArgs e)
        {
            // Detaching before attaching means only the current layer's renames are tracked; if
            // the new current layer is not a tile layer, nothing is tracked.
            if (previousTileLayer != null)
            {
                this.previousTileLayer.DisplayNameChanged -= this.CurrentTileLayerNameChanged;
                previousTileLayer = null;
            }

            if (this.selectionService.CurrentLayer is ITileLayer layer)
            {
                previousTileLayer = layer;
                this.previousTileLayer.DisplayNameChanged += CurrentTileLayerNameChanged;
            }
        }

        private void CurrentTileLayerNameChanged(object sender, EventArgs e)
        {
            // The license is checked on each rename rather than at subscription, so activation
            // after the layer was selected still takes effect.
            if (this.IsMineralogyLicensed)
            {
                this.nanominDatabaseService.SynchonizeTileLayerName(sender as ITileLayer);
            }
        }
    }
}
