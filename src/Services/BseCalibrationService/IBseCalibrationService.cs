using System;
using System.Collections.Generic;
using System.Drawing;
using Maps.Analytics.Plugin.Common;
using Maps.Plugins.Interfaces.Services.AnalyticsService;
using Nano.MathLib;

namespace Maps.Analytics.Plugin.Services.BseCalibrationService
{
    public interface IBseCalibrationService
    {
        /// <summary>
        /// Gets an existing calibration for the imaging settings. Create makes a new one.
        /// </summary>
        BseCalibration GetCalibrationForImageSettings(IAnalyticsConsumerImagingSettings imageSettings);

        BseCalibration CreateCalibrationForImageSettings(IAnalyticsConsumerImagingSettings imageSettings);

        IBseCalibrationCurve GetBseCalibrationCurve(BseCalibration bseCalibration);

        /// <summary>
        /// Use the selected calibration to determine the Bse percent value corresponding to the give chemical formula.
        /// Returns 0 if no calibration is set.
        /// </summary>
        double GetCalibratedBsePercent(string standardChemicalFormula);

        List<BseStandard> GetBseCalibrationReferences();

        /// <summary>
        /// Reads the BSE value at the current beam position.
        /// </summary>
        byte GetBseHere();

        IAnalyticsConsumerImagingSettings GetCurrentMicroscopeImagingSettings();

        void SaveCalibration(BseCalibration calibration);

        event EventHandler CalibrationCreated;

        /// <summary>
        /// Applies the current calibration to the bitmap. The result is saved only when a location
        /// is given.
        /// </summary>
        void ApplyCurrentCalibration(Bitmap bitmap, string imageSaveLocation = null);
    }
}
