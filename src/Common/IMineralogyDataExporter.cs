/*
 * Copies a tile layer's mineralogy data into a target folder, taking a progress callback and a
 * cancellation token.
 */
using System;
using System.Threading;
using Maps.Plugins.Interfaces;

namespace Maps.Analytics.Plugin.Common
{
    public interface IMineralogyDataExporter
    {
        void CopyMineralogyData(ITileLayer sourceMineralogyTileLayer, string targetDirectory, Action<double> progressCallback, CancellationToken cancellationToken);
    }
}
