/*
 * Persists BSE calibrations and standard locations. It saves and deletes single calibrations,
 * lists every stored one, and saves or loads the standard locations.
 */
using System.Collections.Generic;

namespace Maps.Analytics.Plugin.Common
{
    public interface IBseCalibrationFileHandler
    {
        void SaveCalibration(BseCalibration bseCalibration);

        void SaveStandardLocations(BseStandardLocations locations);

        BseStandardLocations LoadStandardLocations();

        List<BseCalibration> GetExistingCalibrations();

        void DeleteCalibrationFromDisk(BseCalibration calibration);
    }
}
