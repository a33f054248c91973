/*
 * Checks whether a folder, or the current export location, is valid, and signals when the export
 * location changes.
 */
using System;

namespace Maps.Analytics.Plugin.Services.MineralogyTileSetExportService
{
    public interface IMineralogyTileSetExportService
    {
        bool IsDirectoryValidExportLocation(string exportLocation);

        bool CurrentExportLocationIsValid();

        event EventHandler MineralogyTileSetExportLocationChanged;
    }
}
