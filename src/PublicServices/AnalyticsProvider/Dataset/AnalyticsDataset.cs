/*
 * Binds one map layer to an Fdi dataset and exposes it as an analytics dataset, with the per-layer
 * settings kept in a layer-data object from the layer data service. The constructor loads or
 * creates both the layer data and the Fdi dataset, then subscribes to the Fdi dataset,
 * calibration, export-location and aspect-ratio sources so that each change is forwarded as this
 * object's own event, mostly CanAcquireChanged. CanAcquire is computed on each read by a chain of
 * checks that also sets CanAcquireHint to the first failing reason. Acquire runs the Fdi
 * acquisition with retries and wraps the returned results. When processing leaves the running
 * states, the Fdi dataset's extra files are copied into the layer's data location.
 */
using Maps.Analytics.Plugin.Properties;
using Maps.Analytics.Plugin.PublicServices.AnalyticsProvider.Acquisition;
using Maps.Analytics.Plugin.PublicServices.AnalyticsProvider.Dataset.AnalyticsDatasetParameters;
using Maps.Analytics.Plugin.Services;
using Maps.Analytics.Plugin.Services.AnalyticsDatasetStorageService;
using Maps.Analytics.Plugin.Services.AnalyticsLayerDataService;
using Maps.Analytics.Plugin.Services.BseCalibrationService;
using Maps.Analytics.Plugin.Services.ConfigurationService;
using Maps.Analytics.Plugin.Services.FdiService;
using Maps.Analytics.Plugin.Services.MineralogyTileSetExportService;
using Maps.Common.PerseusBase;
using Maps.Licensing.Interfaces;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Data.Plugin;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.AnalyticsService;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset.AnalyticsDatasetParameters;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.TileLayer.LayerData;
using Maps.Plugins.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media;
using Fdi.Interface.Dataset;
using AcquisitionReporter = Fdi.Interface.Dataset.AcquisitionReporter;
using Fdi.Interface.Exceptions;

namespace Maps.Analytics.Plugin.PublicServices.AnalyticsProvider.Dataset
{
    public class AnalyticsDataset : IAnalyticsDataset, IDisposable
    {
        /// <summary>
        /// Replaced by ApplyTemplate; HookUpFdiDataset must run after each replacement so handlers
        /// follow the new instance.
        /// </summary>
        private IDataset fdiDataset;
        private readonly ILayer layer;
        /// <summary>
        /// Holds the dataset id, the acquisition flag and the mining tags; CreateNewFdiDataset may
        /// replace it, which is why it is not readonly.
        /// </summary>
        private IAnalyticsLayerData analyticsLayerData;
        /// <summary>
        /// May be null; Workspace passes it to GetExtraFilesDirectory, which then falls back to the
        /// service-provided ConfigurationProvider.
        /// </summary>
        private readonly IConfigurationProvider configurationProvider;

        #region Services

        /// <summary>
        /// Each of these properties resolves its service from the locator on every access rather
        /// than caching it.
        /// </summary>
        private IFdiService FdiService => AnalyticsServices.Get<IFdiService>();
        private IAnalyticsLayerDataService AnalyticsLayerDataService => AnalyticsServices.Get<IAnalyticsLayerDataService>();
        private IAnalyticsDatasetStorageService AnalyticsDatasetStorageService => AnalyticsServices.Get<IAnalyticsDatasetStorageService>();

        private IConfigurationProvider ConfigurationProvider =>
            AnalyticsServices.Get<IConfigurationProvider>();

        private IConfigurationService Configuration =>
            AnalyticsServices.Get<IConfigurationService>();

        private IBseCalibrationService BseCalibrationService => AnalyticsServices.Get<IBseCalibrationService>();
        private IAnalyticsService AnalyticsService => AnalyticsServices.Get<IAnalyticsService>();
        private IMineralogyTileSetExportService MineralogyTileSetExportService => AnalyticsServices.Get<IMineralogyTileSetExportService>();
        private IJobDirector JobDirector => AnalyticsServices.Get<IJobDirector>();

        /// <summary>
        /// Queried on every read, so a licence change is seen by ValidateCanAcquire but not by the
        /// handler wiring done once in the constructor.
        /// </summary>
        public bool IsMineralogyLicensed =>
            Services.AnalyticsServices.Get<ILicenseService>().GetLicense(LicenseOptionName.Mineralogy).IsActivated;

        #endregion Services

        /// <summary>
        /// Order matters here: the layer data is read first so GetfdiDataset can look up the stored
        /// dataset id, and the MiningTagsAreValidChanged handler is attached only afterwards,
        /// because GetfdiDataset may replace analyticsLayerData with a newly created object.
        /// </summary>
        public AnalyticsDataset(ILayer layer, IConfigurationProvider configurationProvider = null)
        {
            this.layer = layer;
            this.configurationProvider = configurationProvider;
            analyticsLayerData = AnalyticsLayerDataService.GetLayerData(layer);
            GetfdiDataset();
            
            analyticsLayerData.MiningTagsAreValidChanged += (sender, args) =>
            {
                CanAcquireChanged?.Invoke(this, EventArgs.Empty);
            };
            
            // Passing null skips the unsubscribe step, since there is no earlier Fdi dataset at
            // construction.
            HookUpFdiDataset(null);

            // The export location takes part in ValidateCanAcquire only through the mineralogy
            // checks, the calibration also wherever BSE calibration is supported. Each handler is
            // attached when its check applies at construction time.
            if (IsMineralogyLicensed)
            {
                BseCalibrationService.CalibrationCreated += (sender, args) =>
                {
                    CanAcquireChanged?.Invoke(this, EventArgs.Empty);
                };

                MineralogyTileSetExportService.MineralogyTileSetExportLocationChanged += (sender, args) =>
                {
                    CanAcquireChanged?.Invoke(this, EventArgs.Empty);
                };

            }
            else if (Configuration.Configuration.BseCalibrationSupported)
            {
                BseCalibrationService.CalibrationCreated += (sender, args) =>
                {
                    CanAcquireChanged?.Invoke(this, EventArgs.Empty);
                };
            }

            // Only tile layers take part in the aspect-ratio check, so only they listen for a
            // provider being set; the immediate call covers a provider that was already set before
            // this dataset existed.
            if (layer is ITileLayer)
            {
                AnalyticsService.AnalyticsProviderSet += (o, e) =>
                {
                    HookUpToAspectRatioSettingChanging();
                };

                if (AnalyticsService.Current != null)
                {
                    HookUpToAspectRatioSettingChanging();
                }
            }
        }

        /// <summary>
        /// Moves this dataset's handlers from the previous external dataset, if any, to the current
        /// one and wraps the current one's parameters. Each of the external dataset's CanAcquire
        /// sources raises CanAcquireChanged so that the state is queried again instead of being
        /// cached.
        /// </summary>
        private void HookUpFdiDataset(IDataset previousFdiDataset)
        {
            if (previousFdiDataset != null)
            {
                previousFdiDataset.CanAcquireChanged -= FdiDataset_CanAcquireChanged;
                previousFdiDataset.CanAcquireHintChanged -= FdiDataset_CanAcquireChanged;
                previousFdiDataset.SetupHintChanged -= FdiDataset_SetupHintChanged;
                previousFdiDataset.AcquisitionReporter.StateChanged -= AcquisitionReporter_StateChanged;
                previousFdiDataset.AcquisitionReporter.DescriptionChanged -= AcquisitionReporterOnDescriptionChanged;
                previousFdiDataset.Results.ChannelListChanged -= Results_ChannelListChanged;
                previousFdiDataset.Results.ImageResultAvailable -= Results_ImageResultAvailable;
            }

            fdiDataset.CanAcquireChanged += FdiDataset_CanAcquireChanged;
            fdiDataset.CanAcquireHintChanged += FdiDataset_CanAcquireChanged;
            fdiDataset.SetupHintChanged += FdiDataset_SetupHintChanged;
            fdiDataset.AcquisitionReporter.StateChanged += AcquisitionReporter_StateChanged;
            fdiDataset.AcquisitionReporter.DescriptionChanged += AcquisitionReporterOnDescriptionChanged;

            // When the Fdi has no dataset parameters, DatasetParameters keeps its previous value,
            // which is null for a new instance.
            if (FdiService.Fdi.HasDatasetParameters)
            {
                DatasetParameters = new AnalyticsDatasetParameters.AnalyticsDatasetParameters(fdiDataset.Parameters);
            }
            fdiDataset.Results.ChannelListChanged += Results_ChannelListChanged;
            fdiDataset.Results.ImageResultAvailable += Results_ImageResultAvailable;
        }

        private void FdiDataset_CanAcquireChanged(object sender, EventArgs e)
        {
            CanAcquireChanged?.Invoke(this, EventArgs.Empty);
        }

        private void FdiDataset_SetupHintChanged(object sender, EventArgs e)
        {
            SetupHintChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Removing before adding keeps at most one subscription on the current provider, even
        /// though this runs at construction and again on every AnalyticsProviderSet.
        /// </summary>
        private void HookUpToAspectRatioSettingChanging()
        {
            if (AnalyticsService.Current != null && AnalyticsService.Current.IntegratedAcquistionSupported)
            {
                AnalyticsService.Current.SelectedAspectRatioChanged -= ValidateAnalyticsAspectRatio;
                AnalyticsService.Current.SelectedAspectRatioChanged += ValidateAnalyticsAspectRatio;
            }
        }

        private void ValidateAnalyticsAspectRatio(object sender, System.EventArgs e)
        {
            CanAcquireChanged?.Invoke(this, System.EventArgs.Empty);
        }

        private void AcquisitionReporterOnDescriptionChanged(object sender, EventArgs e)
        {
            AcquisitionDescriptionChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Every state other than Initializing and Running counts as finished, for example
        /// Completed, NotStarted, NotAvailable or WaitingForUserAction. ProcessingFinished handlers
        /// run before StoreResultsFiles copies the extra files.
        /// </summary>
        private void AcquisitionReporter_StateChanged(object sender, EventArgs e)
        {
            if (fdiDataset.AcquisitionReporter.AcquisitionState !=
                AcquisitionReporter.AcquisitionState.Initializing &&
                fdiDataset.AcquisitionReporter.AcquisitionState !=
                AcquisitionReporter.AcquisitionState.Running)
            {
                ProcessingFinished?.Invoke(this, EventArgs.Empty);
                StoreResultsFiles();
            }
        }

        /// <summary>
        /// Each raw Fdi image result is wrapped in this plugin's ImageResult before being passed
        /// on.
        /// </summary>
        private void Results_ImageResultAvailable(object sender, Fdi.Interface.Dataset.Results.IImageResult e)
        {
            onImageResultAvailable?.Invoke(this, new ImageResult(e));
        }

        private void Results_ChannelListChanged(object sender, EventArgs e)
        {
            ChannelListChanged?.Invoke(this, EventArgs.Empty);
        }

        #region Analytics Template Initializers

        /// <summary>
        /// Replaces the current dataset with one created from the template. The handlers and
        /// parameters move from the previous dataset to the new one.
        /// </summary>
        public void ApplyTemplate(IAnalyticsTemplate analyticsTemplate)
        {
            // The setter already raises IsAcquisitionEnabledChanged, and the method raises it
            // again at its end after the new dataset is in place.
            IsAcquisitionEnabled = analyticsTemplate.IsAcquisitionEnabled;
            var previousFdiDataset = fdiDataset;
            // The new dataset is created in this layer's Workspace; its id is then stored through
            // FdiDatasetId in the layer data, so a later GetfdiDataset finds this dataset rather
            // than the replaced one.
            fdiDataset = FdiService.Fdi.CreateDataset(analyticsTemplate.AnalyticsDatasetId, Workspace);
            HookUpFdiDataset(previousFdiDataset);
            fdiDataset.Parameters.ExternalDatasetId.Value = layer.Guid;
            FdiDatasetId = fdiDataset.Id;
            
            IsAcquisitionEnabledChanged?.Invoke(this, EventArgs.Empty);
            CanAcquireChanged?.Invoke(this, EventArgs.Empty);
        }

        public IAnalyticsDatasetParameters DatasetParameters { get; private set; }

        /// <summary>
        /// False when parameters are missing, the recipe parameter is unavailable, or its value is
        /// null or empty.
        /// </summary>
        public bool HasNanominRecipeSelected =>
            DatasetParameters != null &&
            DatasetParameters.ProcessingRecipe.IsAvailable &&
            !string.IsNullOrEmpty(DatasetParameters.ProcessingRecipe.Value);

        /// <summary>
        /// Returns an empty string instead of null when no recipe can be read, so callers need no
        /// null check.
        /// </summary>
        public string NanominProcessingRecipe
        {
            get
            {
                if (DatasetParameters != null && DatasetParameters.ProcessingRecipe.IsAvailable)
                {
                    return DatasetParameters.ProcessingRecipe.Value;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// The source dataset is looked up by id in this dataset's Workspace. After CopyFrom the
        /// external dataset id is stamped again with this layer's Guid, so the copied parameters
        /// point at this layer rather than at the source.
        /// </summary>
        public void Copy(IAnalyticsDataset analyticsDatasetToCopy)
        {
            IDataset otherDataset = FdiService.Fdi.GetDataset(analyticsDatasetToCopy.Id, Workspace);
            if (fdiDataset.Parameters != null)
            {
                fdiDataset.Parameters.CopyFrom(otherDataset.Parameters);
                SetTileLayerGuidIfAvailable();
            }

            IsAcquisitionEnabled = analyticsDatasetToCopy.IsAcquisitionEnabled;
            CopyMiningTags(analyticsDatasetToCopy);
        }

        /// <summary>
        /// Only another AnalyticsDataset exposes the seven tag values; any other implementation
        /// leaves this layer's tags unchanged.
        /// </summary>
        private void CopyMiningTags(IAnalyticsDataset otherAnalyticsDataset)
        {
            if (otherAnalyticsDataset is AnalyticsDataset dataset)
            {
                analyticsLayerData.MineralogyProjectName = dataset.MineralogyProjectName;
                analyticsLayerData.SurveyName = dataset.SurveyName;
                analyticsLayerData.SampleName = dataset.SampleName;
                analyticsLayerData.SampleWeight = dataset.SampleWeight;
                analyticsLayerData.SizeFraction = dataset.SizeFraction;
                analyticsLayerData.SizeFractionWeightPercent = dataset.SizeFractionWeightPercent;
                analyticsLayerData.Replicate = dataset.Replicate;
            }
        }

        #endregion

        #region Mining Tag Properties

        /// <summary>
        /// The mining tags are read live from the layer data, so a Copy or an outside edit is
        /// visible at once.
        /// </summary>
        public string MineralogyProjectName => analyticsLayerData.MineralogyProjectName;

        public string SurveyName => analyticsLayerData.SurveyName;

        public string SampleName => analyticsLayerData.SampleName;

        public double SampleWeight => analyticsLayerData.SampleWeight;

        public string SizeFraction => analyticsLayerData.SizeFraction;

        public double? SizeFractionWeightPercent => analyticsLayerData.SizeFractionWeightPercent;

        public string Replicate => analyticsLayerData.Replicate;

        #endregion Mining Tag Properties

        #region Dataset Initializer/Startup

        public void StartBatchAcquisition()
        {
            fdiDataset.StartBatchAcquisition();
        }

        public void StopBatchAcquisition()
        {
            fdiDataset.StopBatchAcquisition();
        }

        #endregion Dataset Initializer/Startup

        #region Dataset Management
        
        /// <summary>
        /// Empty for layers that are not tile layers, because GetExtraFilesDirectory resolves a
        /// location only for ITileLayer.
        /// </summary>
        public string Workspace => GetExtraFilesDirectory(configurationProvider);

        /// <summary>
        /// With layer data present, the stored id is looked up first and a new dataset is created
        /// only when the lookup returns null; without layer data, a new dataset is always created.
        /// </summary>
        private void GetfdiDataset()
        {
            if (analyticsLayerData != null)
            {
                fdiDataset = FdiService.Fdi.GetDataset(FdiDatasetId, Workspace);

                if (fdiDataset == null)
                {
                    CreateNewFdiDataset();
                }
            }
            else
            {
                CreateNewFdiDataset();
            }

            SetTileLayerGuidIfAvailable();
        }

        /// <summary>
        /// The layer data is created before FdiDatasetId is assigned, because that property writes
        /// into analyticsLayerData.
        /// </summary>
        private void CreateNewFdiDataset()
        {
            fdiDataset = FdiService.Fdi.CreateDataset(Workspace);
            analyticsLayerData = AnalyticsLayerDataService.CreateLayerData(layer);
            FdiDatasetId = fdiDataset.Id;
        }

        /// <summary>
        /// Each step of the condition is checked before the next is dereferenced, so datasets
        /// without parameters or without an available external id are left untouched.
        /// </summary>
        private void SetTileLayerGuidIfAvailable()
        {
            if (fdiDataset.Parameters != null && 
                fdiDataset.Parameters.ExternalDatasetId != null && 
                fdiDataset.Parameters.ExternalDatasetId.IsAvailable
                )
            {
                fdiDataset.Parameters.ExternalDatasetId.Value = layer.Guid;
            }
        }

        #endregion Dataset Management

        #region Acquisition / Fdi Dataset Methods

        /// <summary>
        /// True only when the current provider supports integrated acquisition and acquisition is
        /// enabled for this layer; a missing provider yields false.
        /// </summary>
        private bool IsMineralogyTileLayer()
        {
            return AnalyticsService?.Current != null && 
                AnalyticsService.Current.IntegratedAcquistionSupported &&
                IsAcquisitionEnabled;
        }

        /// <summary>
        /// Builds the input file list from every core image, or an empty list when there are none,
        /// and may apply BSE calibration to the first image beforehand. The Fdi call is retried up
        /// to five times on FdiAcquisitionException, and any other exception propagates at once.
        /// </summary>
        public List<IImageResult> Acquire(AcquisitionParameters acquisitionParameters)
        {
         using(Properties.Performance.Log("Analytics dataset acquire")) {
            Log.Info($"Acquiring on dataset {fdiDataset.Id} with parameters " +
                             $"{{X: {acquisitionParameters.X}, Y: {acquisitionParameters.Y}, Z: {acquisitionParameters.Z}");
            var paths = new List<string>();
            if (acquisitionParameters.CoreImages.Any())
            {
                // Calibration is applied only to the first core image, and only when calibration
                // is supported and the layer qualifies under IsMineralogyTileLayer.
                if (Configuration.Configuration.BseCalibrationSupported && IsMineralogyTileLayer())
                {
                    var imageInfo = acquisitionParameters.CoreImages.First();

                    Log.Info($"Running integrate acquisition mode. Core image used: {imageInfo.ImagePath}");

                    Log.Info("Applying Bse calibration");
                    var bitmap = imageInfo.RawImage.Image.ToBitmap();
                    BseCalibrationService.ApplyCurrentCalibration(bitmap, imageInfo.ImagePath);
                }

                paths = acquisitionParameters.CoreImages.Select(i => i.ImagePath).ToList();
            }

            IList<Guid> resultGuids = null;
            const int maxAttempts = 5;
            FdiAcquisitionException acquisitionException = null;
            
            for (var attempt = 1; attempt <= maxAttempts; attempt++)
            {
                try
                {
                    resultGuids = fdiDataset.Acquire(new Maps.Analytics.Plugin.PublicServices.AnalyticsProvider.Acquisition.FdiAcquisitionParameters
                    {
                        X = acquisitionParameters.X,
                        Y = acquisitionParameters.Y,
                        Z = acquisitionParameters.Z,
                        InputImageFiles = paths
                    });
                    // Clearing the stored exception on success lets the check after the loop tell
                    // apart a late success from five failures; for example, failing on attempts
                    // one and two and succeeding on three still continues normally.
                    acquisitionException = null;
                    break;
                }
                catch (FdiAcquisitionException ex)
                {
                    Log.Error($"Error trying to perform FDI acquisition job: {ex.Message}\n\nAttempt {attempt} out of {maxAttempts}", ex);
                    acquisitionException = ex;
                }
            }

            // Reached only when all five attempts threw. The Fdi recommendation, if non-empty, is
            // appended after a blank line, and the last exception is kept as the inner exception.
            if (acquisitionException != null)
            {
                var message = "Failed to successfully complete acquisition on tile " +
                              $"({acquisitionParameters.X}, {acquisitionParameters.Y}) after " +
                              $"{maxAttempts} attempts.";

                if(!string.IsNullOrEmpty(acquisitionException.Recommendation))
                {
                    message += $"\n\n{acquisitionException.Recommendation}";
                }
                
                throw new Exception(message, acquisitionException);
            }

            // A call that did not throw but returned null is treated as "no images" and raises a
            // separate error that names the Fdi application.
            if (resultGuids == null)
            {
                var appNameQuoted = '"' + FdiService.Fdi.About?.ApplicationName + '"';
                Log.Info($"Acquisition finished for {appNameQuoted}. result: null");

                throw new InvalidOperationException(
                    $"No images from Acquisition for X, Y, Z ({acquisitionParameters.X}, {acquisitionParameters.Y}, " +
                    $"{acquisitionParameters.Z}). Please check if any images are acquired by {appNameQuoted}."); 
            }

            Log.Info($"Acquisition finished with {resultGuids.Count} results: {string.Join(", ", resultGuids)}");

            var results = new List<IImageResult>();
            foreach (var guid in resultGuids)
            {
                Log.Info($"Getting image result {guid}...");
                results.Add(new ImageResult(fdiDataset.Results.GetImageResult(guid)));
            }

            // Metadata is replaced only when the first result has metadata, so an empty result
            // list or metadata-less results keep the previous value, yet MetadataChanged is still
            // raised.
            if (results.FirstOrDefault()?.Metadata != null)
            {
                Metadata = results.First().Metadata;
            }

            MetadataChanged?.Invoke(this, EventArgs.Empty);
            return results;
         }
        }

        public void Stop()
        {
            Log.Info("Acquisition STOP");
            fdiDataset.Stop();
        }

        public List<IChannel> Channels => GetChannels();

        /// <summary>
        /// Builds a new list on every read of Channels. Each channel's metadata is looked up by its
        /// id, and the colour is rebuilt from R, G and B only, which gives an opaque WPF colour.
        /// </summary>
        private List<IChannel> GetChannels()
        {
            var tileChannels = new List<IChannel>();
            foreach (var channel in fdiDataset.Results.ChannelList)
            {
                var metadata = fdiDataset.Results.ChannelMetadaByChannelId[channel];
                var layerMetadata = new AnalyticsChannelMetadata(
                    metadata.Name,
                    Color.FromRgb(metadata.Color.R, metadata.Color.G, metadata.Color.B),
                    metadata.IsAdditive,
                    (Dictionary<string, object>)metadata.Metadata,
                    metadata.ChannelGroupGuid);
                tileChannels.Add(new Channel(layerMetadata, channel));
            }
            return tileChannels;
        }

        public Dictionary<string, string> Metadata { get; private set; }
        
        public event EventHandler MetadataChanged;

        #endregion Acquisition / Fdi Dataset Methods

        #region Dataset State

        public bool CanAcquire => ValidateCanAcquire();

        /// <summary>
        /// Runs the checks only while the job director is idle; in any other job state it returns
        /// true with an empty hint. The checks stop at the first failure, in this order: the Fdi
        /// dataset's own CanAcquire, the BSE calibration for tile layers, then for licensed
        /// mineralogy layers the export location, the mining tags and the scan aspect ratio.
        /// Reading CanAcquire therefore also updates CanAcquireHint.
        /// </summary>
        private bool ValidateCanAcquire()
        {
            if (JobDirector.State == JobState.Idle)
            {
                if (!fdiDataset.CanAcquire)
                {
                    // The Fdi dataset's own hint is passed through unchanged, since its reason is
                    // not known here.
                    CanAcquireHint = fdiDataset.CanAcquireHint;
                    return false;
                }

                if (Configuration.Configuration.BseCalibrationSupported)
                {
                    if (layer is ITileLayer tileLayer)
                    {
                        // The calibration is chosen by the imaging settings that the layer's
                        // consumer plugin reports for this tile layer, so each tile set needs its
                        // own matching calibration.
                        var analyticsConsumer = AnalyticsService.GetAnalyticsConsumer(tileLayer.PluginGuid);
                        var imagingSettings = analyticsConsumer.GetImagingSettingsForTileLayer(tileLayer);

                        var currentCalibration = BseCalibrationService.GetCalibrationForImageSettings(imagingSettings);
                        

                        if (currentCalibration == null)
                        {
                            CanAcquireHint = "Missing BSE calibration for this tile set. " +
                                             "Please calibrate this tile set from the analytics tab.";
                            return false;
                        }
                    }
                }

                if (IsMineralogyLicensed && IsMineralogyTileLayer())
                {
                    if (!MineralogyTileSetExportService.CurrentExportLocationIsValid())
                    {
                        CanAcquireHint = "Data Export Location is not setup or is invalid. " +
                                         "Please update this in Options > Settings > Analytics.";
                        return false;
                    }

                    if (!analyticsLayerData.MiningTagsAreValid)
                    {
                        CanAcquireHint = "One or more mining tags are invalid. " +
                                         "Please correct them in the analytics tab.";
                        return false;
                    }
                    
                    if (layer is ITileLayer tile)
                    {
                        tile.GetScanResolution(out var resWidth, out var resHeight);
                        var aspectRatio = AnalyticsService.Current.SelectedAspectRatio;
                        
                        var correctRatio = true;
                        // The width must lie within one pixel of the height times the ratio. For
                        // "8:7", a height of 442 expects a width of 512, so 512 passes and 514
                        // fails; for "3:2", a height of 1000 expects 1500. Any other selected
                        // ratio is not checked and passes.
                        switch (aspectRatio)
                        {
                            case "8:7":
                                correctRatio = Math.Abs(resHeight * (512D / 442) - resWidth) < 1;
                                break;
                            case "3:2":
                                correctRatio = Math.Abs(resHeight * (3D / 2) - resWidth) < 1;
                                break;
                        }

                        if (!correctRatio)
                        {
                            CanAcquireHint = $"Scan resolution is not the correct aspect ratio ({aspectRatio}).";
                            return false;
                        }
                    }
                }


            }

            CanAcquireHint = string.Empty;
            return true;
        }

        public event EventHandler CanAcquireChanged;

        public string CanAcquireHint { get; set; }

        /// <summary>
        /// The Fdi dataset id is added to the performance log entry, and only the resolution width
        /// and height are returned from the setup result.
        /// </summary>
        public IAnalyticsSetupResult Setup()
        {
          using(var performanceLog = Properties.Performance.Log("AnalyticsDatasetSetup")) {
            var setupResults = fdiDataset.Setup();
            performanceLog.Parameter.Add(FdiDatasetId.ToString());
            return new AnalyticsSetupResult
            {
                ResolutionWidth = setupResults.ResolutionWidth,
                ResolutionHeight = setupResults.ResolutionHeight
            };
          }
        }

        public void Reset()
        {
            fdiDataset.Reset();
        }

        public string SetupHint => fdiDataset.SetupHint;
        public event EventHandler SetupHintChanged;
        public bool CanSetup => fdiDataset.CanSetup;

        /// <summary>
        /// Maps the Fdi reporter state one-to-one onto the plugin enum; any value without a case
        /// throws NotSupportedException.
        /// </summary>
        public AcquisitionState AcquisitionState
        {
            get
            {
                switch (fdiDataset.AcquisitionReporter.AcquisitionState)
                {
                    case AcquisitionReporter.AcquisitionState.Running:
                        return AcquisitionState.Running;
                    case AcquisitionReporter.AcquisitionState.NotAvailable:
                        return AcquisitionState.NotAvailable;
                    case AcquisitionReporter.AcquisitionState.NotStarted:
                        return AcquisitionState.NotStarted;
                    case AcquisitionReporter.AcquisitionState.Completed:
                        return AcquisitionState.Completed;
                    case AcquisitionReporter.AcquisitionState.WaitingForUserAction:
                        return AcquisitionState.WaitingForUserAction;
                    case AcquisitionReporter.AcquisitionState.Initializing:
                        return AcquisitionState.Initializing;
                    default:
                        throw new NotSupportedException();
                }
            }
        }

        /// <summary>
        /// raised when the processing stopped and results are available
        /// </summary>
        public event EventHandler ProcessingFinished;

        public event EventHandler ChannelListChanged;

        public event EventHandler<IImageResult> onImageResultAvailable;

        public string AcquisitionDescription => fdiDataset.AcquisitionReporter.Description;

        public event EventHandler AcquisitionDescriptionChanged;

        /// <summary>
        /// The same id that is stored in the layer data, so it stays stable across saves and
        /// reloads until ApplyTemplate or a new dataset replaces it.
        /// </summary>
        public Guid Id => FdiDatasetId;

        /// <summary>
        /// The flag lives in the layer data, so it is persisted by Save, and every assignment
        /// raises IsAcquisitionEnabledChanged, even when the value is unchanged.
        /// </summary>
        public bool IsAcquisitionEnabled
        {
            get => analyticsLayerData.IsAcquisitionEnabled;
            set
            {
                analyticsLayerData.IsAcquisitionEnabled = value;
                IsAcquisitionEnabledChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private Guid FdiDatasetId
        {
            get => analyticsLayerData.FdiDatasetId;
            set => analyticsLayerData.FdiDatasetId = value;
        }

        public event EventHandler IsAcquisitionEnabledChanged;

        #endregion Dataset State

        #region Analytics State
        
        /// <summary>
        /// Runs only when the Fdi results list at least one extra file. The directory is created if
        /// needed, each existing file is copied in under its own file name, overwriting an earlier
        /// copy with that name, and listed files that are missing are logged and skipped.
        /// </summary>
        private void StoreResultsFiles()
        {
            if (fdiDataset.Results.ExtraFiles?.Count > 0)
            {
                var directoryPath = GetExtraFilesDirectory(configurationProvider);
                if (!Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }

                foreach (var resultFile in fdiDataset.Results.ExtraFiles)
                {
                    if (File.Exists(resultFile.File))
                    {
                        var filename = Path.GetFileName(resultFile.File);
                        File.Copy(resultFile.File, Path.Combine(directoryPath, filename), true);
                    }
                    else
                    {
                        Log.Error("fdi dataset has extra file that doesnt exist. " +
                                  $"Filename: {resultFile.File}");
                    }
                }
            }
        }
        
        /// <summary>
        /// A null argument falls back to the service-provided configuration provider; layers that
        /// are not tile layers get an empty string.
        /// </summary>
        public string GetExtraFilesDirectory(IConfigurationProvider projectConfigurationProvider = null)
        {
            projectConfigurationProvider ??= ConfigurationProvider;
            var filesLocation = "";
            if (layer is ITileLayer tileLayer)
            {
                filesLocation = AnalyticsDatasetStorageService.GetDataLocationForTileLayer(tileLayer, projectConfigurationProvider);
            }

            return filesLocation;
        }
        /// <summary>
        /// Uses the argument or the service provider, never the provider passed to the constructor,
        /// and stores the layer data under the analytics plugin id for the layer viewed as
        /// ILayerPluginInfo.
        /// </summary>
        public void Save(IConfigurationProvider projectConfigurationProvider = null)
        {
            projectConfigurationProvider ??= ConfigurationProvider;
            projectConfigurationProvider.StoreLayerData(PluginIds.AnalyticsPlugin,
                layer as ILayerPluginInfo, analyticsLayerData);
        }

        #endregion Analytics State
        
        #region Channel Groups
        
        public List<IAnalyticsChannelGroup> ChannelGroups => GetChannelGroups();

        /// <summary>
        /// Null-safe down to the group list, so a missing dataset or results object yields an empty
        /// list instead of throwing.
        /// </summary>
        private List<IAnalyticsChannelGroup> GetChannelGroups()
        {
            var channelGroups = new List<IAnalyticsChannelGroup>();
            if (fdiDataset?.Results?.ChannelGroupList != null)
            {
                foreach (var channelGroup in fdiDataset.Results.ChannelGroupList)
                {
                    channelGroups.Add(new AnalyticsChannelGroup(channelGroup.DisplayName, channelGroup.Guid));
                }
            }

            return channelGroups;
        }
        #endregion Channel Groups
        #region IDisposable Implementation

	    public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the explicit Dispose path detaches handlers, and only the two result handlers; the
        /// finalizer passes false, so it detaches nothing and leaves the dataset-level and reporter
        /// handlers attached.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                fdiDataset.Results.ChannelListChanged -= Results_ChannelListChanged;
                fdiDataset.Results.ImageResultAvailable -= Results_ImageResultAvailable;
            }
        }

        ~AnalyticsDataset()
        {
            Dispose(false);
        }

        #endregion
    }
}
