/*
 * Reads a measurement setup CSV file into a list of row objects.
 */
using System.Collections.Generic;

namespace Maps.Analytics.Plugin.Common.CsvParser
{
    public interface IMeasurementSetupCsvParser
    {
        List<MeasurementSetupCsv> Open(string path);
    }
}
