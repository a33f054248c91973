/*
 * Builds the initial standard-locations list from the BSE calibration references reported by the
 * calibration service, with one unset location per reference name. It does this only when the
 * Nanomin service is present and reports itself installed.
 */
using System.Collections.Generic;
using System.Linq;
using Maps.Analytics.Plugin.Services;
using Maps.Analytics.Plugin.Services.BseCalibrationService;
using Maps.Analytics.Plugin.Services.NanominAppService;
using NanoMineralModel;
using Maps.Plugins.Interfaces.Services.AnalyticsService;

namespace Maps.Analytics.Plugin.Common
{
	public class BseStandardLocationsFactory : IBseStandardLocationsFactory
	{
		/// <summary>
		/// Both services are looked up again on every access.
		/// </summary>
		private INanominAppService nanominAppService => AnalyticsServices.Get<INanominAppService>();
		private IBseCalibrationService bseCalibrationService => AnalyticsServices.Get<IBseCalibrationService>();

		public BseStandardLocations Create()
		{
			// The checks run in order: a missing service throws NullReferenceException, an
			// uninstalled one throws InvalidOperationException, and only then are the references
			// read.
			if (nanominAppService == null)
			{
				throw new System.NullReferenceException("nanomin app service missing!");
			}
			if (!nanominAppService.IsNanominInstalled)
			{
				throw new System.InvalidOperationException("Connection required to Nanomin service to create standards location.");
			}
			else
			{
				return new BseStandardLocations(ReadAvailableStandardsFromMreDatabase());
			}
		}

		private List<string> ReadAvailableStandardsFromMreDatabase()
		{
			return bseCalibrationService.GetBseCalibrationReferences().Select(standard => standard.Name).ToList();
		}
	}

	public class BseStandard
	{
        public string Name { get; set; }
        public string ChemicalFormula { get; set; }

        /// <summary>
        /// Null properties concatenate as empty text, giving for example "Name: , ChemicalFormula:
        /// ".
        /// </summary>
        public override string ToString()
        {
            return "Name: " + Name + ", ChemicalFormula: " + ChemicalFormula;
        }
    }
}
