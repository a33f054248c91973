/*
 * Creates tile sets from a CSV file; the progress callback and cancellation token are optional and
 * default to null.
 */
using System;
using System.Threading;

namespace Maps.Analytics.Plugin.Services.MineralogyCsvImportService
{
    public interface IMineralogyCsvImportService
    {
        IMineralogyCsvImportResult CreateTileSetsFromCsv(string file, Action<double> progressUpdate = null, CancellationToken? cancelToken = default(CancellationToken?));
    }
}
