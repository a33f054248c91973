/*
 * Persists BSE calibrations and the standard-locations list through the injected path, file,
 * directory and serializer wrappers, in folders and file names taken from the settings.
 * SaveCalibration writes each calibration to a new timestamped folder. GetExistingCalibrations
 * reloads every folder. Both record each calibration's folder in
 * CachedSaveLocationsForCalibrations, which DeleteCalibrationFromDisk needs to find what to
 * remove. Imaging settings are written by the calibration's own settings object but read back
 * through the microscope plugin's analytics consumer, which is fetched lazily. Standard locations
 * live in one file under the root directory, and when that file is missing the factory supplies a
 * fresh set.
 */
using System.Collections.Generic;
using Maps.Analytics.Plugin.Common.DataContractSerializer;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services.AnalyticsService;
using SystemInterface.IO;

namespace Maps.Analytics.Plugin.Common
{
	public class BseCalibrationFileHandler : IBseCalibrationFileHandler
	{
		private readonly IPath pathWrapper;
		private readonly IFile fileWrapper;
		private readonly IDirectory directoryWrapper;
		private readonly IBseCalibrationFileSettings bseCalibrationFileSettings;
		private readonly IAnalyticsService analyticsService;
		private readonly IMicroscopeManager microscopeManager;
		private readonly IBseStandardLocationsFactory bseStandardLocationsFactory;
		private readonly IDataContractSerializerWrapper<BseCalibration> bseCalibrationSerializer;
		private readonly IDataContractSerializerWrapper<BseStandardLocations> bseStandardLocationsSerializer;

		/// <summary>
		/// Maps each calibration this instance saved or loaded to its folder; lookups use
		/// BseCalibration's own equality. The dictionary is public and mutable, so entries added
		/// from outside are also used by DeleteCalibrationFromDisk.
		/// </summary>
		public Dictionary<BseCalibration, string> CachedSaveLocationsForCalibrations = new Dictionary<BseCalibration, string>();

		public BseCalibrationFileHandler(
			IPath pathWrapper,
			IFile fileWrapper,
			IDirectory directoryWrapper,
			IBseCalibrationFileSettings bseCalibrationFileSettings, 
			IDataContractSerializerWrapperFactory dataContractSerializerWrapperFactory, 
			IMicroscopeManager microscopeManager, 
			IAnalyticsService analyticsService, 
			IBseStandardLocationsFactory bseStandardLocationsFactory)
		{
			this.pathWrapper = pathWrapper;
			this.fileWrapper = fileWrapper;
			this.directoryWrapper = directoryWrapper;
			this.bseCalibrationFileSettings = bseCalibrationFileSettings;
			this.microscopeManager = microscopeManager;
			this.analyticsService = analyticsService;
			this.bseStandardLocationsFactory = bseStandardLocationsFactory;

			// Both serializers are built once here and reused for every read and write.
			bseCalibrationSerializer = dataContractSerializerWrapperFactory.Create<BseCalibration>();
			bseStandardLocationsSerializer = dataContractSerializerWrapperFactory.Create<BseStandardLocations>();
		}

		private IAnalyticsConsumer activeAnalyticsConsumer;

		/// <summary>
		/// Fetched from the analytics service on first use and kept; a null result is not kept, so
		/// the next access asks again.
		/// </summary>
		private IAnalyticsConsumer ActiveAnalyticsConsumer
		{
			get
			{
				if (activeAnalyticsConsumer == null)
				{
					activeAnalyticsConsumer = analyticsService.GetAnalyticsConsumer(microscopeManager.PluginGuid);
				}
				return activeAnalyticsConsumer;
			}
		}

		public void SaveCalibration(BseCalibration calibration)
		{
			// Set before serializing so the saved file carries it; the folder name reads the clock
			// separately, so the two times can differ slightly.
			calibration.SaveDate = System.DateTime.Now;

			var saveDirectory = pathWrapper.Combine(bseCalibrationFileSettings.CalibrationsSaveDirectory, GetCurrentDateTimeAsDirectoryString());

			// The folder must exist before either file is written into it.
			directoryWrapper.CreateDirectory(saveDirectory);

			var calibrationPath = pathWrapper.Combine(saveDirectory, bseCalibrationFileSettings.CalibrationSaveFileName);
			bseCalibrationSerializer.Save(calibrationPath, calibration);

			var imagingSettingsPath = pathWrapper.Combine(saveDirectory, bseCalibrationFileSettings.ImageSettingsFileName);
			calibration.ImagingSettings.Save(imagingSettingsPath);

			// Added only after both files are written, so a failed write leaves no cache entry.
			// Dictionary.Add throws if this calibration is already a key, for example when the
			// same object is saved twice or was loaded earlier.
			CachedSaveLocationsForCalibrations.Add(calibration, saveDirectory);
		}
		
		/// <summary>
		/// The cache is cleared first, so folders recorded by earlier saves are forgotten unless
		/// they are found again here. Each subfolder of the save directory is read as one
		/// calibration, and its imaging settings are attached after the calibration is
		/// deserialized.
		/// </summary>
		public List<BseCalibration> GetExistingCalibrations()
		{
			var output = new List<BseCalibration>();
			CachedSaveLocationsForCalibrations.Clear();

			// If either directory is missing, the method returns an empty list and leaves the
			// cache empty instead of raising an error.
			if (!directoryWrapper.Exists(bseCalibrationFileSettings.BseCalibrationRootDirectory) || !directoryWrapper.Exists(bseCalibrationFileSettings.CalibrationsSaveDirectory)) return output;

			var directories = directoryWrapper.GetDirectories(bseCalibrationFileSettings.CalibrationsSaveDirectory);

			// The count is of subfolders, taken before any of them is read.
			Maps.Plugins.Services.Log.Info($"Found {directories.Length} calibrations");

			foreach (var directory in directories)
			{
				BseCalibration calibration = LoadCalibration(directory);
				IAnalyticsConsumerImagingSettings imagingSettings = LoadImageSettings(directory);

				calibration.ImagingSettings = imagingSettings;

				output.Add(calibration);
				// Dictionary.Add throws on a duplicate key, so two folders whose calibrations
				// compare equal stop the scan at the second one.
				CachedSaveLocationsForCalibrations.Add(calibration, directory);
			}

			return output;
		}

		public void SaveStandardLocations(BseStandardLocations locations)
		{
			// LoadStandardLocations builds the same path, so the two methods must stay in step for
			// a saved list to be found again.
			var standardLocationPath = pathWrapper.Combine(bseCalibrationFileSettings.BseCalibrationRootDirectory, bseCalibrationFileSettings.StandardLocationsSaveFileName);

			bseStandardLocationsSerializer.Save(standardLocationPath, locations);
		}

		public BseStandardLocations LoadStandardLocations()
		{
			var standardLocationPath = pathWrapper.Combine(bseCalibrationFileSettings.BseCalibrationRootDirectory, bseCalibrationFileSettings.StandardLocationsSaveFileName);
			if (fileWrapper.Exists(standardLocationPath))
			{
				return bseStandardLocationsSerializer.Read(standardLocationPath);
			}
			else
			{
				// With no file, a fresh all-unset list comes from the factory, which throws when
				// the Nanomin service is missing or not installed. Nothing is written here, so
				// this repeats on every load until SaveStandardLocations runs.
				return bseStandardLocationsFactory.Create();
			}
		}

		/// <summary>
		/// Only calibrations with a cache entry can be deleted; anything else logs a warning and
		/// returns. The whole folder is removed recursively, so the imaging settings file and
		/// anything else in it go too.
		/// </summary>
		public void DeleteCalibrationFromDisk(BseCalibration calibrationToDelete)
		{
			if (!CachedSaveLocationsForCalibrations.ContainsKey(calibrationToDelete))
			{
				Maps.Plugins.Services.Log.Warning("could not delete calibration as there is no known saved location for it");
				return;
			}

			var pathToDelete = CachedSaveLocationsForCalibrations[calibrationToDelete];

			directoryWrapper.Delete(pathToDelete, true);

			// Removed only after Delete returns, so a delete that throws keeps the entry for
			// another attempt.
			CachedSaveLocationsForCalibrations.Remove(calibrationToDelete);
		}

		private BseCalibration LoadCalibration(string directory)
		{
			var calibrationPath = pathWrapper.Combine(directory, bseCalibrationFileSettings.CalibrationSaveFileName);
			return bseCalibrationSerializer.Read(calibrationPath);
		}

		private IAnalyticsConsumerImagingSettings LoadImageSettings(string directory)
		{
			var imagingSettingsPath = pathWrapper.Combine(directory, bseCalibrationFileSettings.ImageSettingsFileName);
			// Reading goes through the analytics consumer while SaveCalibration writes through
			// ImagingSettings.Save, so both sides must agree on the file format.
			return ActiveAnalyticsConsumer.LoadImagingSettings(imagingSettingsPath);
		}

		private string GetCurrentDateTimeAsDirectoryString()
		{
			var now = System.DateTime.Now;
			// Fields are not zero-padded, so these names do not sort in time order as plain text.
			// The milliseconds keep two saves within the same second in separate directories.
			return $"{now.Year}-{now.Month}-{now.Day}_{now.Hour}-{now.Minute}-{now.Second}-{now.Millisecond}";
		}
	}
}
