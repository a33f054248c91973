/*
 * Keeps the saved stage position of each BSE standard and lets callers check it, drive the stage
 * to it, or overwrite it. Locations are loaded once through the calibration file handler and
 * cached. A save changes the cached object, writes the whole collection back, and then raises
 * StagePositionSaved. Standards are matched by exact, case-sensitive name. Only standards already
 * present in the loaded collection can receive a position.
 */
using System;
using System.Linq;
using Fei.Applications.Perseus.Base.Types;
using Maps.Analytics.Plugin.Common;
using Maps.Plugins.Interfaces;
using System.Xml.Serialization;
using Maps.Plugins.Services;
using Fei.Applications.NanoMineral.Utils.Interfaces.Services;

namespace Maps.Analytics.Plugin.Services.BseStandardPositioningService
{
	public class BseStandardPositioningService : IBseStandardPositioningService
	{
		private BseStandardLocations cachedStandardLocations;

		/// <summary>
		/// Both services are resolved from the registry on each access rather than held as fields.
		/// </summary>
		private IMicroscopeManager MicroscopeManager => AnalyticsServices.Get<IMicroscopeManager>();

		private IBseCalibrationFileHandler BseCalibrationFileHandler => AnalyticsServices.Get<IBseCalibrationFileHandler>();

		public bool StandardHasPositionSaved(string bseStandardName)
		{
			var standardLocations = ReadStandardLocations();
			var savedLocation = FindSavedLocation(bseStandardName, standardLocations);
			// A listed standard whose position has not been set counts as unsaved.
			return savedLocation != null && savedLocation.IsSet;
		}

		public Position GetCurrentStagePosition()
		{
			return MicroscopeManager.CurrentStagePosition;
		}

		public void DriveToStandard(string bseStandardName)
		{
			var standardLocations = ReadStandardLocations();
			var currentLocation = FindSavedLocation(bseStandardName, standardLocations);
			// A standard that is listed but has no position saved is rejected like an unknown one.
			if (currentLocation == null || !currentLocation.IsSet)
			{
				throw new InvalidOperationException("No stage position set for " + bseStandardName + " standard.");
			}

			// Moves the stage to the stored position through the microscope manager, with this
			// service passed as the caller.
			MicroscopeManager.MoveTo(this, currentLocation.GetAsPosition());
		}

		public void SaveStandardPositioning(Position newPosition, string bseStandardName)
		{
			var standardLocations = ReadStandardLocations();
			var savedLocation = FindSavedLocation(bseStandardName, standardLocations);

			// New standards cannot be added here: only entries already present in the loaded
			// collection can be updated.
			if (savedLocation == null)
			{
				throw new InvalidOperationException("Unable to find standard with name " + bseStandardName + " to save a position to. Cannot save updated position.");
			}

			savedLocation.SetPosition(newPosition);
			SaveLocationCollection(standardLocations);
			// Raised only after the collection has been written through the file handler.
			StagePositionSaved?.Invoke(this, EventArgs.Empty);
		}

		public event EventHandler StagePositionSaved;

		private BseStandardLocation FindSavedLocation(string bseStandardName, BseStandardLocations standardLocations)
		{
			// Uses string.Equals, so matching is ordinal and case-sensitive; the first match wins
			// if a name is duplicated.
			return standardLocations.StandardLocations.FirstOrDefault(sl => sl.StandardName.Equals(bseStandardName));
		}

		private BseStandardLocations ReadStandardLocations()
		{
			if (cachedStandardLocations == null)
			{
				// Loaded on first use and reused afterwards, so later edits to the file are not
				// picked up.
				cachedStandardLocations = BseCalibrationFileHandler.LoadStandardLocations();
			}
			return cachedStandardLocations;
		}

		private void SaveLocationCollection(BseStandardLocations standardLocations)
		{
			BseCalibrationFileHandler.SaveStandardLocations(standardLocations);
			// The written collection becomes the cache, keeping reads consistent with what was
			// just saved.
			cachedStandardLocations = standardLocations;
		}
	}
}
