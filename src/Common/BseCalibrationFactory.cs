/*
 * Builds a new BseCalibration from the calibration service's reference standards. Both services
 * are resolved from AnalyticsServices on every access. It throws unless the nanomin app service is
 * registered and reports Nanomin as installed.
 */
using System;
using Maps.Analytics.Plugin.Services;
using Maps.Analytics.Plugin.Services.BseCalibrationService;
using Maps.Analytics.Plugin.Services.NanominAppService;

namespace Maps.Analytics.Plugin.Common
{
    public class BseCalibrationFactory : IBseCalibrationFactory
    {
        private INanominAppService nanominAppService => AnalyticsServices.Get<INanominAppService>();
        private IBseCalibrationService bseCalibrationService => AnalyticsServices.Get<IBseCalibrationService>();

        public BseCalibration Create()
        {
            if (nanominAppService == null)
            {
                throw new NullReferenceException("nanomin app service missing!");
            }

            if (!nanominAppService.IsNanominInstalled)
            {
                throw new InvalidOperationException("Connection required to Nanomin service to know how to create Bse Calibration");
            }

            // Each returned reference becomes one standard entry with no measurement yet.
            return new BseCalibration(bseCalibrationService.GetBseCalibrationReferences());
        }
    }
}
