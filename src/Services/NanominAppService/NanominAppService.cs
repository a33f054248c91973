/*
 * NanominAppService is the plugin's gateway to the Nanomin WCF service. It starts classification
 * runs with a command-line argument string, fetches the MRE database hash and contents, and keeps
 * an installation flag that is refreshed each time the connection state changes. Connection
 * changes are forwarded to listeners through the dispatcher service. StitchingCalculator is a
 * separate helper that reads a tile layer's stitching result to build offset tile positions and to
 * find a top-left offset from the outermost stitched tiles.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Fei.Applications.NanoMineral.BasicTypes.Models;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Services;

namespace Maps.Analytics.Plugin.Services.NanominAppService
{
    public class NanominAppService : INanominAppService
    {
        private readonly NanominWcfService.INanominWcfService nanominWcfService;
        private readonly Common.INetworkToUncPathConverter networkToUncPathConverter;
        private readonly IDispatcherService dispatcherService;
        /// <summary>
        /// A cached answer that is only updated by CheckForNanominInstallationState. It stays false
        /// until the first connection change.
        /// </summary>
        private bool nanominWasFoundToBeInstalledLastTimeWeChecked = false;

        private RecipeService.IRecipeService recipeService
        {
            get { return AnalyticsServices.Get<RecipeService.IRecipeService>(); }
        }

        public bool IsNanominConnected { get { return nanominWcfService.IsConnected; } }
        public bool IsNanominInstalled { get { return nanominWasFoundToBeInstalledLastTimeWeChecked; } }

        public event EventHandler IsConnectedToNanominWcfServiceChanged;

        public NanominAppService(NanominWcfService.INanominWcfService nanominWcfService,
                                 Common.INetworkToUncPathConverter networkToUncPathConverter,
                                 IDispatcherService dispatcherService)
        {
            this.nanominWcfService = nanominWcfService;
            this.dispatcherService = dispatcherService;
            this.networkToUncPathConverter = networkToUncPathConverter;

            // Removing the handler before adding it keeps it attached only once to this WCF
            // service.
            this.nanominWcfService.IsConnectedChanged -= NanominWcfService_IsConnectedChanged;
            this.nanominWcfService.IsConnectedChanged += NanominWcfService_IsConnectedChanged;
        }

        /// <summary>
        /// The data file path is the project directory plus the tile set name plus the mineralogy
        /// data file extension. For example, "D:\Proj" with "Layer1" gives "D:\Proj\Layer1"
        /// followed by that extension.
        /// </summary>
        public void TriggerClassification(string projectDirectory, string recipe, string tileSetName)
        {
            string pathToMmd = Path.Combine(projectDirectory, tileSetName + Fei.Applications.NanoMineral.BasicTypes.MapsAcquisitionData.MapsMineralogyData.FileExtension);

            // An unknown recipe is logged and the run is skipped before any path conversion or
            // connection check.
            if (recipeService.RecipeNames.Contains(recipe) == false)
            {
                Log.Error("recipe selected to process for tile set " + tileSetName + " does not exist in list of available recipes. Skipping classification.");
                return;
            }

            // Converted through the network-to-UNC converter before it goes into the argument
            // string.
            pathToMmd = networkToUncPathConverter.Convert(pathToMmd);
            Log.Info("Nanomin processing triggered for tile layer: " + tileSetName + ", recipe: " + recipe + "\nproject location: " + pathToMmd);
            //Process each tile set by running nanomin process in exe mode.
            //According datgui leaving tile set name empty means we will process all layers
            //If we do not pass -q, the active datgui instance will try to strip out the active
            //recipe settings and replace it with our own.
            //The -s switch asks it to mail a summary back to us when complete

            string parameterString = "\"" + pathToMmd + "\"" +
                                     " -r \"" + recipe + "\"" +
                                     " -t \"" + tileSetName + "\"" +
                                     " -q" +
                                     " -s" +
                                     " -f";

            // When there is no connection the run is only logged and skipped. Unlike the MRE
            // methods below, this method does not throw.
            if (IsNanominConnected)
            {
                nanominWcfService.Nanomin.StartNanominProcess(parameterString);
            }
            else
            {
                Log.Error("Failed to trigger nanomin process. Connection to nanomin has failed. Skipping classification.");
            }
        }

        /// <summary>
        ///     Gets the hash of the MRE database from Nanomin.
        /// </summary>
        public string GetMreDatabaseHash()
        {
            // Throws InvalidOperationException instead of calling the WCF proxy when there is no
            // connection.
            if (!IsNanominConnected)
            {
                throw new InvalidOperationException("Missing connection to Nanomin service.");
            }

            return nanominWcfService.Nanomin.GetMreDbHash();
        }

        /// <summary>
        ///     Opens MRE binary stream from nanomin.
        /// </summary>
        public Stream GetMreDatabaseAsStream()
        {
            if (!IsNanominConnected)
            {
                throw new InvalidOperationException("Missing connection to Nanomin service.");
            }

            return nanominWcfService.Nanomin.GetMreDb();
        }

        /// <summary>
        /// The installation flag is refreshed before the event is queued, so listeners that read
        /// IsNanominInstalled see the value for the new connection state.
        /// </summary>
        private void NanominWcfService_IsConnectedChanged(object sender, EventArgs e)
        {
            CheckForNanominInstallationState();
            // The event is raised asynchronously through the dispatcher service, not on the thread
            // that reported the connection change.
            dispatcherService.BeginInvoke((() => 
                                              IsConnectedToNanominWcfServiceChanged?.Invoke(this, EventArgs.Empty)));
        }
        
        private void CheckForNanominInstallationState()
        {
            // The installed state can only be asked when connected. A lost connection resets the
            // cached flag to false.
            if (IsNanominConnected)
            {
                nanominWasFoundToBeInstalledLastTimeWeChecked = nanominWcfService.Nanomin.GetIsNanominInstalled();
            }
            else 
            {
                nanominWasFoundToBeInstalledLastTimeWeChecked = false; 
            }
        }
    }

    internal class StitchingCalculator : IStitchingCalculator
    {
        private readonly IStitchingService stitchingService;
        /// <summary>
        /// Starting value for both maximum searches in FindTopLeftCropLossOffset. It stays in the
        /// result for an axis that has no stitched tile in its scanned column or row.
        /// </summary>
        private const int MaxNegativeCropOffset = -10000;

        public StitchingCalculator(Maps.Plugins.Interfaces.Services.IStitchingService stitchingService)
        {
            this.stitchingService = stitchingService;
        }

        /// <summary>
        /// Walks the grid column by column and skips cells without stitching info. Each tile keeps
        /// its grid cell and gets its stitched position minus the offset, with the int cast cutting
        /// off fractions toward zero. For example, the position (150.7, 80.2) with the offset (100,
        /// 50) becomes (50, 30).
        /// </summary>
        public List<Tile> GetStitchingPositionsWithOffset(ITileLayer tileLayer, PointF offset)
        {
            Maps.Plugins.Interfaces.Services.IStitchingResult stitchingResult = stitchingService.GetStitchingResult(tileLayer);
            List<Tile> stitchingPositions = new List<Tile>();

            for (int column = 0; column < tileLayer.Columns; column++)
            {
                for (int row = 0; row < tileLayer.Rows; row++)
                {
                    Maps.Plugins.Interfaces.Services.IStitchedTileInfo stitchedTileInfo = stitchingResult.GetStitchedTileInfo(row, column);

                    if (stitchedTileInfo == null)
                    {
                        continue;
                    }

                    // Subtraction moves every tile by the same amount. A tile at exactly the
                    // offset lands at (0, 0).
                    Point locationAfterOffset = new Point((int)(stitchedTileInfo.StitchedPosition.X - offset.X),
                                                          (int)(stitchedTileInfo.StitchedPosition.Y - offset.Y));

                    stitchingPositions.Add(new Tile(new Point(column, row), locationAfterOffset, stitchedTileInfo.ImageSize));
                }
            }

            return stitchingPositions;
        }

        /// <summary>
        /// First finds the smallest column and the smallest row that hold any stitched tile; the
        /// two are searched separately and need not belong to the same tile. It then takes the
        /// largest X in that column and the largest Y in that row. For example, tiles in the
        /// leftmost column at X = 12, 5 and 20 give an X offset of 20.
        /// </summary>
        public PointF FindTopLeftCropLossOffset(ITileLayer tileLayer)
        {
            Maps.Plugins.Interfaces.Services.IStitchingResult stitchingResult = stitchingService.GetStitchingResult(tileLayer);
            int leftmostTileColumn = int.MaxValue;
            int uppermostTileRow = int.MaxValue;

            for (int column = 0; column < tileLayer.Columns; column++)
            {
                for (int row = 0; row < tileLayer.Rows; row++)
                {
                    Maps.Plugins.Interfaces.Services.IStitchedTileInfo stitchedTileInfo = stitchingResult.GetStitchedTileInfo(row, column);

                    if (stitchedTileInfo == null)
                    {
                        continue;
                    }

                    if (column < leftmostTileColumn)
                    {
                        leftmostTileColumn = column;
                    }

                    if (row < uppermostTileRow)
                    {
                        uppermostTileRow = row;
                    }
                }
            }

            //Find the largest x position among the tiles in the leftmost column
            float xOffset = MaxNegativeCropOffset;
            
            // Scans the leftmost column from the uppermost row downward. Rows above it have no
            // stitched tiles.
            for(int row = uppermostTileRow; row < tileLayer.Rows; row++)
            {
                Maps.Plugins.Interfaces.Services.IStitchedTileInfo stitchedTileInfo =
                    stitchingResult.GetStitchedTileInfo(row, leftmostTileColumn);

                if (stitchedTileInfo == null) continue;
                
                if (stitchedTileInfo.StitchedPosition.X > xOffset)
                {
                    xOffset = stitchedTileInfo.StitchedPosition.X;
                }
            }
            
            //Find the largest y position among the tiles in the uppermost row
            float yOffset = MaxNegativeCropOffset;
            
            // Scans the uppermost row from the leftmost column rightward. Columns to its left have
            // no stitched tiles.
            for(int column = leftmostTileColumn; column < tileLayer.Columns; column++)
            {
                Maps.Plugins.Interfaces.Services.IStitchedTileInfo stitchedTileInfo =
                    stitchingResult.GetStitchedTileInfo(uppermostTileRow, column);

                if (stitchedTileInfo == null) continue;
                
                if (stitchedTileInfo.StitchedPosition.Y > yOffset)
                {
                    yOffset = stitchedTileInfo.StitchedPosition.Y;
                }
            }
            
            return new PointF(xOffset, yOffset);
        }
    }
}
