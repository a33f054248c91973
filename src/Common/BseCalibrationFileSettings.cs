/*
 * Supplies the folder and file names for stored BSE calibration data, all under the configuration
 * provider's current-version app-data path. Paths are built through the injected path wrapper and
 * are recomputed on each read rather than cached.
 */
using Maps.Plugins.Interfaces.Services;
using SystemInterface.IO;

namespace Maps.Analytics.Plugin.Common
{
    public class BseCalibrationFileSettings : IBseCalibrationFileSettings
    {
        private readonly IPath pathWrapper;
        private readonly IConfigurationProvider configurationProvider;

        public string BseCalibrationRootDirectory
        {
            get
            {
                return pathWrapper.Combine(this.configurationProvider.CurrentVersionAppDataFullPath, "BSE Calibration Data");
            }
        }

        public string CalibrationsSaveDirectory
        {
            get
            {
                return pathWrapper.Combine(BseCalibrationRootDirectory, "Calibrations");
            }
        }

        public string StandardLocationsSaveFileName
        {
            get
            {
                return pathWrapper.Combine(this.BseCalibrationRootDirectory, "StandardLocations.xml");
            }
        }

        /// <summary>
        /// Unlike the properties above, this and ImageSettingsFileName are bare file names with no
        /// directory part, so callers must combine them with a folder themselves.
        /// </summary>
        public string CalibrationSaveFileName
        {
            get
            {
                return "BseCalibration.xml";
            }
        }

        public string ImageSettingsFileName
        {
            get
            {
                return "ImagingSettings.xml";
            }
        }

        public BseCalibrationFileSettings(IConfigurationProvider configurationProvider, IPath pathWrapper)
        {
            this.configurationProvider = configurationProvider;
            this.pathWrapper = pathWrapper;
        }
    }
}
