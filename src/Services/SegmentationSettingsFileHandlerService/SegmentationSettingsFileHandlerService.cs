/*
 * Manages named sample segmentation settings kept as .xml files in a SegmentationSettings folder
 * under the given data directory, plus a Default that is built in code. The constructor creates
 * the folder if needed and fills a cache from name to settings, whose keys back AllSettingsNames.
 * GetSettings reads from disk on every call instead of from the cache, except for Default.
 * SaveSettings asks before overwriting an existing file, then writes the file, updates the cache
 * and raises SettingsCollectionChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fei.Applications.NanoMineral.Report.Types;
using ImageProcessing.SampleSegmentation;
using Fei.Types;
using Maps.Plugins.Interfaces.Services;
using MessageDialog = Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.MessageDialog;
using Maps.Plugins.Interfaces.Services.DialogService;
using System.IO;

namespace Maps.Analytics.Plugin.Services.SegmentationSettingsFileHandlerService
{
	public class SegmentationSettingsFileHandlerService : ISegmentationSettingsFileHandlerService
	{
		private const string DefaultSettingsName = "Default";
		private const string fileExtension = ".xml";
		private readonly SampleSegmentationSettingsFileHandler sampleSegmentationFileHandler;
		private readonly IDialogService dialogService;
		private readonly string mineralogySystemDataDir;

		public IReadOnlyList<string> AllSettingsNames
		{
			// Returns a snapshot of the cache keys in dictionary order, not sorted.
			get { return cachedSegmentationSettings.Keys.ToList(); }
		}

		public event Action SettingsCollectionChanged;

		private Dictionary<string, SampleSegmentationSettings> cachedSegmentationSettings =
			new Dictionary<string, SampleSegmentationSettings>();

		public SegmentationSettingsFileHandlerService(SampleSegmentationSettingsFileHandler sampleSegmentationFileHandler, IConfigurationProvider configurationProvider,
			IDialogService dialogService, string mineralogyDataDir)
		{
			this.dialogService = dialogService;
			this.sampleSegmentationFileHandler = sampleSegmentationFileHandler;
			mineralogySystemDataDir = Path.Combine(mineralogyDataDir, "SegmentationSettings");

			ReloadCacheFromDisk();
		}

		/// <summary>
		/// A name without an extension gets .xml appended, so "Fine" reads Fine.xml in the settings
		/// folder; a name that already has an extension is used as it is. The exact name Default
		/// always returns newly built defaults, even when a Default.xml file exists.
		/// </summary>
		public SampleSegmentationSettings GetSettings(string fileName)
		{
			if (string.IsNullOrEmpty(fileName))
			{
				throw new ArgumentNullException("Settings file name should not be null");
			}

			SampleSegmentationSettings settings;
			if (fileName == DefaultSettingsName)
			{
				settings = CreateDefaultSegmentationSettings();
			}
			else
			{
				if (!Path.HasExtension(fileName))
				{
					fileName += fileExtension;
				}

				var settingsFile = Path.Combine(mineralogySystemDataDir, fileName);
				if (!File.Exists(settingsFile))
				{
					throw new FileNotFoundException("Settings file name does not exist");
				}

				settings = sampleSegmentationFileHandler.ReadFromFile(settingsFile);
			}

			return settings;
		}

		/// <summary>
		/// The .xml extension is always appended to settingsName. Returns false only when the user
		/// declines to overwrite an existing file.
		/// </summary>
		public bool SaveSettings(string settingsName, SampleSegmentationSettings settings)
		{
			string settingsFilePath = Path.Combine(mineralogySystemDataDir, settingsName + fileExtension);
			if (File.Exists(settingsFilePath))
			{
				string message = "The settings file with the name " + settingsName + " already exists in the system. Would you like to overwrite it?";
				string title = "Confirm Overwriting";
				MessageDialog.Result action = dialogService.ShowMessage(title, message, MessageDialog.ButtonPreset.YesNo,
					MessageDialog.DialogIcon.Question);
				if (action != MessageDialog.Result.Yes)
				{
					return false;
				}
			}

			sampleSegmentationFileHandler.WriteToFile(settings, settingsFilePath);
			if (cachedSegmentationSettings.ContainsKey(settingsName))
			{
				cachedSegmentationSettings[settingsName] = settings;
			}
			else
			{
				cachedSegmentationSettings.Add(settingsName, settings);
			}

			// We should expect some singleton service to notify all other UI components to display updated collection of settings
			SettingsCollectionChanged?.Invoke();
			return true;
		}

		/// <summary>
		/// Rebuilds the cache with Default first and then one entry per *.xml file, keyed by the
		/// file name without its extension.
		/// </summary>
		private void ReloadCacheFromDisk()
		{
			// Under certain circumstances, this directory may not exist, in which we just have to create an empty one,
			// except for the default settings
			if (!Directory.Exists(mineralogySystemDataDir))
			{
				Directory.CreateDirectory(mineralogySystemDataDir);
			}

			cachedSegmentationSettings.Clear();
			// Default is added before the files are read; a file named Default.xml then replaces
			// its entry, as saving under that name does.
			cachedSegmentationSettings.Add(DefaultSettingsName, CreateDefaultSegmentationSettings());
			var settingsFiles = Directory.GetFiles(mineralogySystemDataDir, "*.xml");
			if (!settingsFiles.Any())
			{
				// With no files, the cache holds only Default and SettingsCollectionChanged is not
				// raised.
				return;
			}

			foreach (string file in settingsFiles)
			{
				string settingsName = Path.GetFileNameWithoutExtension(file);
				cachedSegmentationSettings[settingsName] = ReadSettingsFromFile(file);
			}

			// We should expect some singleton service to notify all other UI components to display updated collection of settings
			SettingsCollectionChanged?.Invoke();
		}

		/// <summary>
		/// Builds the defaults: background threshold 45, pixel size 1 micron per pixel and minimum
		/// grain size 3 microns, shared by the particle splitter settings and the grain
		/// segmentation settings.
		/// </summary>
		private SampleSegmentationSettings CreateDefaultSegmentationSettings()
		{
			short defaultBackgroundThreshold = 45;
			MicronsPerPixel defaultBsePixelSizeInMicrons = StronglyTypedDouble<MicronsPerPixel>.Create(1d);
			LengthMicrons defaultMinimumGrainSizeInMicrons = StronglyTypedDouble<LengthMicrons>.Create(3d);

			var particleSplitterSettings =
				new ParticleSplitterSettings(defaultBackgroundThreshold, defaultBsePixelSizeInMicrons, defaultMinimumGrainSizeInMicrons);

			var grainSegmentationSettings = new GrainSegmentationSettings()
			{
				BackgroundThreshold = defaultBackgroundThreshold,
				BsePixelSizeInMicrons = defaultBsePixelSizeInMicrons.Value,
				MinimumGrainSizeInMicrons = defaultMinimumGrainSizeInMicrons.Value
			};

			return new SampleSegmentationSettings()
			{
				ParticleSplitterSettings = particleSplitterSettings,
				GrainSegmentationSettings = grainSegmentationSettings
			};
		}

		/// <summary>
		/// Throws for an empty name or a missing file, so a file removed between the directory
		/// listing and this read stops the reload with FileNotFoundException.
		/// </summary>
		private SampleSegmentationSettings ReadSettingsFromFile(string fileName)
		{
			if (string.IsNullOrEmpty(fileName))
			{
				throw new ArgumentNullException("Segmentation settings file name should not be null");
			}

			if (!File.Exists(fileName))
			{
				throw new FileNotFoundException("Segmentation settings file name does not exist. Looked here: " + fileName);
			}

			return sampleSegmentationFileHandler.ReadFromFile(fileName);
		}
	}
}
