using Maps.Analytics.Plugin.Common.TaskWrap;
using Maps.Analytics.Plugin.Services.NanominDatabaseService;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.DialogService;

namespace Maps.Analytics.Plugin.Services.MineralogyTileSyncService
{
    /// <summary>
    /// Shifts stored mineralogy tile data when a tile layer grows to the left or upward, which
    /// renumbers existing tiles.
    /// </summary>
    public class MineralogyTileSyncService
    {
        private readonly INanominDatabaseService nanominDatabaseService;
        private readonly IDialogService dialogService;
        private readonly ITaskWrapper taskWrapper;

        public MineralogyTileSyncService(INanominDatabaseService nanominDatabaseService,
                                         ILayersManagerService layersManagerService,
                                         IDialogService dialogService,
                                         ITaskWrapper taskWrapper)
        {
            this.nanominDatabaseService = nanominDatabaseService;
            this.dialogService = dialogService;
            this.taskWrapper = taskWrapper;

            layersManagerService.TileLayerResized += LayersManagerService_TileLayerResized;
        }

        private void LayersManagerService_TileLayerResized(object sender, Plugins.Interfaces.Services.TileLayerResizedEventArgs e)
        {
            // Runs off the raising thread; the waiting dialog covers the database update.
            taskWrapper.StartNew(() => { UpdateDatabaseAsNeeded(e); });
        }

        //if tile layer is resized
        //and it has acquired tiles
        //and offset puts it in a new location, change the columns and rows parameters accordingly
        private void UpdateDatabaseAsNeeded(Plugins.Interfaces.Services.TileLayerResizedEventArgs e)
        {
            if (!(e.Layer is ITileLayer)) { return; }

            var tileLayer = e.Layer as ITileLayer;

            if (!tileLayer.HasAcquiredTiles) { return; }

            // Growth only to the right or down leaves existing tile indices unchanged, so nothing
            // needs moving.
            if (!e.Left && !e.Up) { return; }

            //allow for movement in the layer due to it being resized
            // Only the sides that grew left or up renumber tiles: a resize to the left and down
            // shifts the columns only.
            int columnOffset = e.Left ? (int)(e.TileLayer.Columns - e.OldColumns) : 0;
            int rowOffset = e.Up ? (int)(e.TileLayer.Rows - e.OldRows) : 0;
            
            using (dialogService.ShowWaitingDialog("Updating acquired mineralogy data from tile set size shift.\n\nPlease Wait...",
                                                   "Adjusting Mineralogy Database"))
            {
                nanominDatabaseService.UpdateSavedTileDataWithOffset(tileLayer, columnOffset, rowOffset);
            }
        }
    }
}
