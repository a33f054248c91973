/*
 * Gives the folders and file names under which calibration, standard location and image settings
 * data are stored.
 */
namespace Maps.Analytics.Plugin.Common
{
    public interface IBseCalibrationFileSettings
    {
        string BseCalibrationRootDirectory { get; }

        string CalibrationsSaveDirectory { get; }

        string StandardLocationsSaveFileName { get; }

        string CalibrationSaveFileName { get; }

        string ImageSettingsFileName { get; }
    }
}
