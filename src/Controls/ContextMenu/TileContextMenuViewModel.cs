/*
 * Offers a tile context menu command that opens the analytics data folder of the selected tile in
 * the system shell. The folder path is built from the selected tile layer's data folder plus the
 * column and row of the first selected tile. The command is enabled only while that folder exists.
 * Selection-service events re-raise AnalyticsFolderAvailable, and disposal detaches those
 * handlers.
 */
namespace Maps.Analytics.Plugin.Controls.ContextMenu
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Windows.Input;

    using SystemInterface.IO;

    using Maps.Plugins.Interfaces;
    using Maps.Plugins.Interfaces.Services;
    using Maps.Plugins.Services;
    using Maps.Plugins.ViewModels;

    public class TileContextMenuViewModel : ViewModelBase
    {
        private readonly ISelectionService selectionService;
        private readonly IConfigurationProvider configurationProvider;
        private readonly IDirectory directoryWrapper;

        public ICommand OpenAnalyticsTileDataFolderCommand { get; }

        public TileContextMenuViewModel(ISelectionService selectionService, IConfigurationProvider configurationProvider, IDirectory directoryWrapper)
        {
            this.selectionService = selectionService;
            this.configurationProvider = configurationProvider;
            this.directoryWrapper = directoryWrapper;

            // Can-execute reads AnalyticsFolderAvailable, which queries the file system through
            // the directory wrapper on each evaluation.
            OpenAnalyticsTileDataFolderCommand = new MapsCommand(_ => OpenAnalyticsTileDataFolder(), _ => AnalyticsFolderAvailable, "OpenAnalyticsTileDataFolderCommand");

            // Both the layer selection and the tile selection feed into the folder path, so either
            // change can flip availability.
            selectionService.CurrentLayerChanged += SelectionChanged;
            selectionService.CurrentTilesChanged += SelectionChanged;
        }

        protected override void OnDispose(bool disposing)
        {
            if (disposing)
            {
                // Detaching stops the selection service's event lists from keeping references to
                // this instance after disposal.
                selectionService.CurrentLayerChanged -= SelectionChanged;
                selectionService.CurrentTilesChanged -= SelectionChanged;
            }

            base.OnDispose(disposing);
        }

        private void SelectionChanged(object sender, EventArgs eventArgs)
        {
            OnPropertyChanged(nameof(AnalyticsFolderAvailable));
        }

        private string GetAnalyticsDataFolder()
        {
            // Only a tile layer has tile folders.
            var layer = selectionService.CurrentLayer as ITileLayer;
            // Returns null when no tile layer or no tile is selected; null signals that there is
            // no folder.
            if (layer == null || selectionService.CurrentTiles.Count == 0)
            {
                return null;
            }

            var tileLayerDataFolder = configurationProvider.GetTileLayerDataFolder(layer);

            // Also returns null when the layer's data folder does not exist, before any tile
            // subfolder is considered.
            if (!directoryWrapper.Exists(tileLayerDataFolder))
            {
                return null;
            }

            // Only the first selected tile is used, even when several are selected.
            var tile = selectionService.CurrentTiles[0];

            var column = tile.Column;
            var row = tile.Row;

            // For column 3 and row 5, this yields the layer data folder joined with Analytics and
            // Tile_X3-Y5.
            return Path.Combine(tileLayerDataFolder, "Analytics", $"Tile_X{column}-Y{row}");
        }

        /// <summary>
        /// Computed on every read, so it follows both the selection and directories created or
        /// removed on disk.
        /// </summary>
        public bool AnalyticsFolderAvailable => directoryWrapper.Exists(GetAnalyticsDataFolder());

        private void OpenAnalyticsTileDataFolder()
        {
            // Rechecked here because the folder may have disappeared since the command was last
            // enabled.
            if (!AnalyticsFolderAvailable)
            {
                return;
            }

            // With shell execute and the open verb, the folder path is handed to the operating
            // system shell, which opens it in its file browser.
            Process.Start(new ProcessStartInfo
            {
                FileName = GetAnalyticsDataFolder(),
                UseShellExecute = true,
                Verb = "open"
            });
        }
    }
}
