/*
 * Wraps a device-side dataset (FDI) so a map layer can use it as an analytics dataset: it finds or
 * creates the device dataset, forwards its events under this object as sender, and reports whether
 * acquisition may start. The persisted state (device dataset id, acquisition flag, segmentation
 * settings name, mining tags) lives in the layer's analytics layer data, so Save writes it all
 * through the configuration provider. Acquire sets up BSE calibration and segmentation for
 * mineralogy tile layers, calls the device with up to five attempts, and wraps the returned result
 * ids as image results. When the device reports that acquisition has left the acquiring and
 * stopping states, extra result files are copied into the tile layer's data directory.
 * ApplyTemplate can swap the device dataset at any time, so every handler is moved from the old
 * instance to the new one.
 */
namespace Maps.Analytics.Plugin.PublicServices.AnalyticsProvider.Dataset
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Media;

    using Fei.Applications.NanoMineral.Database.Fluent3;

    using Maps.Analytics.Plugin.PublicServices.AnalyticsProvider.Acquisition;
    using Maps.Analytics.Plugin.PublicServices.AnalyticsProvider.Dataset.AnalyticsDatasetParameters;
    using Maps.Analytics.Plugin.Services;
    using Maps.Analytics.Plugin.Services.AnalyticsDatasetStorageService;
    using Maps.Analytics.Plugin.Services.AnalyticsLayerDataService;
    using Maps.Analytics.Plugin.Services.BseCalibrationService;
    using Maps.Analytics.Plugin.Services.ConfigurationService;
    using Maps.Analytics.Plugin.Services.FdiService;
    using Maps.Analytics.Plugin.Services.MineralogyTileSetExportService;
    using Maps.Analytics.Plugin.Services.SegmentationSettingsFileHandlerService;
    using Maps.Common.PerseusBase;
    using Maps.Licensing.Interfaces;
    using Maps.Plugins.Interfaces;
    using Maps.Plugins.Interfaces.Services;
    using Maps.Plugins.Interfaces.Services.AnalyticsService;
    using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider;
    using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset;
    using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset.AnalyticsDatasetParameters;
    using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.TileLayer.LayerData;
    using Maps.Plugins.Services;

    using ILicenseService = Maps.Licensing.Interfaces.ILicenseService;

    public class FdiAnalyticsDataset : IAnalyticsDataset, IDisposable
    {
        /// <summary>
        /// Current device dataset; ApplyTemplate replaces it, so code must read it through this
        /// field and not keep its own copy.
        /// </summary>
        private Fdi.Interface.Dataset.IDataset fdiDataset;
        private readonly ILayer layer;
        /// <summary>
        /// Persisted per-layer state behind most public properties; CreateNewFdiDataset replaces it
        /// with a fresh object when no stored device dataset is found.
        /// </summary>
        private IAnalyticsLayerData analyticsLayerData;
        /// <summary>
        /// May be null; Workspace and StoreResultsFiles pass it as is, and GetExtraFilesDirectory
        /// then falls back to the service-provided configuration provider.
        /// </summary>
        private readonly IConfigurationProvider configurationProvider;

        #region Service Access

        /// <summary>
        /// Each of these service properties calls AnalyticsServices.Get on every access instead of
        /// holding the result in a field.
        /// </summary>
        private IFdiService FdiService => AnalyticsServices.Get<IFdiService>();

        private IAnalyticsLayerDataService AnalyticsLayerDataService => AnalyticsServices.Get<IAnalyticsLayerDataService>();

        private IAnalyticsDatasetStorageService AnalyticsDatasetStorageService => AnalyticsServices.Get<IAnalyticsDatasetStorageService>();

        private IConfigurationProvider ConfigurationProvider => AnalyticsServices.Get<IConfigurationProvider>();

        private IConfigurationService Configuration => AnalyticsServices.Get<IConfigurationService>();

        private IBseCalibrationService BseCalibrationService => AnalyticsServices.Get<IBseCalibrationService>();

        private IAnalyticsService AnalyticsService => AnalyticsServices.Get<IAnalyticsService>();

        private IMineralogyTileSetExportService MineralogyTileSetExportService => AnalyticsServices.Get<IMineralogyTileSetExportService>();

        private IAcquisitionJobDirector JobDirector => AnalyticsServices.Get<IAcquisitionJobDirector>();

        private ISegmentationSettingsFileHandlerService SegmentationSettingsFileHandlerService => AnalyticsServices.Get<ISegmentationSettingsFileHandlerService>();

        /// <summary>
        /// Read anew on every access, so CanAcquire sees license changes even though the
        /// constructor's event wiring does not.
        /// </summary>
        public bool IsMineralogyLicensed => AnalyticsServices.Get<ILicenseService>().GetLicense(LicenseOptionName.Mineralogy).IsActivated;
        #endregion

        /// <summary>
        /// The order is required: layer data is looked up before GetfdiDataset because the stored
        /// device dataset id is read from it, and handlers are attached only after the device
        /// dataset and the final layer data exist.
        /// </summary>
        public FdiAnalyticsDataset(ILayer layer, IConfigurationProvider configurationProvider = null)
        {
            this.layer = layer;
            this.configurationProvider = configurationProvider;

            // Returns the stored data for this layer; if it is null, GetfdiDataset creates both a
            // device dataset and new layer data.
            this.analyticsLayerData = this.AnalyticsLayerDataService.GetLayerData(layer);
            this.GetfdiDataset();

            // Subscribes on the layer data left after GetfdiDataset, which may be a replacement
            // object from CreateNewFdiDataset.
            this.analyticsLayerData.MiningTagsAreValidChanged += (sender, args) => this.CanAcquireChanged?.Invoke(this, EventArgs.Empty);
            // Null means there is no earlier device dataset to detach from; only the current one
            // is wired.
            this.HookUpFdiDataset(null);

            // The calibration and export-location events are wired when mineralogy is licensed at
            // construction time; without it, the calibration event is wired when BSE calibration
            // is supported, as ValidateCanAcquire then checks the calibration. A later activation
            // does not add them.
            if (this.IsMineralogyLicensed)
            {
                this.BseCalibrationService.CalibrationCreated += (sender, args) => this.CanAcquireChanged?.Invoke(this, EventArgs.Empty);
                this.MineralogyTileSetExportService.MineralogyTileSetExportLocationChanged += (sender, args) => this.CanAcquireChanged?.Invoke(this, EventArgs.Empty);
            }
            else if (this.Configuration.Configuration.BseCalibrationSupported)
            {
                this.BseCalibrationService.CalibrationCreated += (sender, args) => this.CanAcquireChanged?.Invoke(this, EventArgs.Empty);
            }

            // Only tile layers check aspect ratio, so only they listen to provider changes; the
            // hookup runs now too if a provider is already current.
            if (this.layer is ITileLayer)
            {
                this.AnalyticsService.AnalyticsProviderChanged += (o, e) => { this.HookUpToAspectRatioSettingChanging(); };

                if (this.AnalyticsService.Current != null)
                {
                    this.HookUpToAspectRatioSettingChanging();
                }
            }
        }

        /// <summary>
        /// Called with null from the constructor and with the replaced instance from ApplyTemplate;
        /// the parameters wrapper is rebuilt each time so it wraps the current device dataset.
        /// </summary>
        private void HookUpFdiDataset(Fdi.Interface.Dataset.IDataset previousFdiDataset)
        {
            // The device dataset that a template replaced stops feeding this dataset; parameters,
            // events and result storage follow the current one.
            if (previousFdiDataset != null)
            {
                previousFdiDataset.CanAcquireChanged -= this.FdiDataset_CanAcquireChanged;
                previousFdiDataset.CanAcquireHintChanged -= this.FdiDataset_CanAcquireChanged;
                previousFdiDataset.SetupHintChanged -= this.FdiDataset_SetupHintChanged;
                previousFdiDataset.AcquisitionReporter.StateChanged -= this.AcquisitionReporter_StateChanged;
                previousFdiDataset.AcquisitionReporter.DescriptionChanged -= this.AcquisitionReporterOnDescriptionChanged;
                previousFdiDataset.Results.ChannelListChanged -= this.Results_ChannelListChanged;
                previousFdiDataset.Results.ImageResultAvailable -= this.Results_ImageResultAvailable;
            }

            this.fdiDataset.CanAcquireChanged += this.FdiDataset_CanAcquireChanged;
            this.fdiDataset.CanAcquireHintChanged += this.FdiDataset_CanAcquireChanged;
            this.fdiDataset.SetupHintChanged += this.FdiDataset_SetupHintChanged;
            this.fdiDataset.AcquisitionReporter.StateChanged += this.AcquisitionReporter_StateChanged;
            this.fdiDataset.AcquisitionReporter.DescriptionChanged += this.AcquisitionReporterOnDescriptionChanged;

            // When the device has no dataset parameters, DatasetParameters keeps its earlier
            // value, which is null on the first call.
            if (this.FdiService.Fdi.HasDatasetParameters)
            {
                this.DatasetParameters = new AnalyticsDatasetParameters.AnalyticsDatasetParameters(this.fdiDataset.Parameters);
            }

            this.fdiDataset.Results.ChannelListChanged += this.Results_ChannelListChanged;
            this.fdiDataset.Results.ImageResultAvailable += this.Results_ImageResultAvailable;
        }

        private void FdiDataset_CanAcquireChanged(object sender, EventArgs e)
        {
            this.CanAcquireChanged?.Invoke(this, EventArgs.Empty);
        }

        private void FdiDataset_SetupHintChanged(object sender, EventArgs e)
        {
            this.SetupHintChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Removing before adding keeps exactly one subscription on the current provider, however
        /// often this runs at construction and on each provider change.
        /// </summary>
        private void HookUpToAspectRatioSettingChanging()
        {
            if (this.AnalyticsService.Current != null && this.AnalyticsService.Current.IntegratedAcquistionSupported)
            {
                this.AnalyticsService.Current.SelectedAspectRatioChanged -= this.ValidateAnalyticsAspectRatio;
                this.AnalyticsService.Current.SelectedAspectRatioChanged += this.ValidateAnalyticsAspectRatio;
            }
        }

        private void ValidateAnalyticsAspectRatio(object sender, EventArgs e)
        {
            // Notify that there is a changed made to the scan resolution or aspect ratio of the analytics dataset
            this.CanAcquireChanged?.Invoke(this, EventArgs.Empty);
        }

        private void AcquisitionReporterOnDescriptionChanged(object sender, EventArgs e)
        {
            this.AcquisitionDescriptionChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Any state other than Acquiring or Stopping (Processing, Idle, Cancelled, Error) counts
        /// as finished: listeners are told first, then extra result files are copied.
        /// </summary>
        private void AcquisitionReporter_StateChanged(object sender, EventArgs e)
        {
            if (this.fdiDataset.AcquisitionReporter.AcquisitionState != Fdi.Interface.Dataset.AcquisitionReporter.AcquisitionState.Acquiring
                && this.fdiDataset.AcquisitionReporter.AcquisitionState != Fdi.Interface.Dataset.AcquisitionReporter.AcquisitionState.Stopping)
            {
                this.ProcessingFinished?.Invoke(this, EventArgs.Empty);
                this.StoreResultsFiles();
            }
        }

        /// <summary>
        /// Wraps each device image result so subscribers receive this layer's IImageResult type.
        /// </summary>
        private void Results_ImageResultAvailable(object sender, Fdi.Interface.Dataset.Results.IImageResult e)
        {
            this.onImageResultAvailable?.Invoke(this, new FdiImageResult(e));
        }

        private void Results_ChannelListChanged(object sender, EventArgs e)
        {
            this.ChannelListChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Sets the acquisition flag, creates a new device dataset from the template's dataset id
        /// in this layer's workspace, moves all handlers to it, stamps it with the layer guid and
        /// stores its id in the layer data so a later reload finds it.
        /// </summary>
        public void ApplyTemplate(IAnalyticsTemplate analyticsTemplate)
        {
            this.IsAcquisitionEnabled = analyticsTemplate.IsAcquisitionEnabled;
            var previousFdiDataset = this.fdiDataset;
            // The previous instance is kept only so HookUpFdiDataset can detach its handlers.
            this.fdiDataset = this.FdiService.Fdi.CreateDataset(analyticsTemplate.AnalyticsDatasetId, this.Workspace);
            this.HookUpFdiDataset(previousFdiDataset);
            this.fdiDataset.Parameters.ExternalDatasetId.Value = this.layer.Guid;
            this.SegmentationSettingsName = analyticsTemplate.SegmentationSettingsName;
            // Written to the layer data, which Save persists; without it the next construction
            // would reload the old device dataset.
            this.FdiDatasetId = this.fdiDataset.Id;
            // The IsAcquisitionEnabled setter above already raised this event once; it is raised
            // again here after the dataset swap is complete.
            this.IsAcquisitionEnabledChanged?.Invoke(this, EventArgs.Empty);
            this.CanAcquireChanged?.Invoke(this, EventArgs.Empty);
        }

        public IAnalyticsDatasetParameters DatasetParameters { get; private set; }

        /// <summary>
        /// True only when parameters exist, the recipe is available and its value is non-empty.
        /// </summary>
        public bool HasNanominRecipeSelected => this.DatasetParameters != null && this.DatasetParameters.ProcessingRecipe.IsAvailable && !string.IsNullOrEmpty(this.DatasetParameters.ProcessingRecipe.Value);

        /// <summary>
        /// Returns an empty string when there are no parameters or the recipe is unavailable; an
        /// available but empty value is returned unchanged.
        /// </summary>
        public string NanominProcessingRecipe => (this.DatasetParameters != null && this.DatasetParameters.ProcessingRecipe.IsAvailable) ? this.DatasetParameters.ProcessingRecipe.Value : string.Empty;

        /// <summary>
        /// Copies device parameters, the acquisition flag, the segmentation settings name and, for
        /// FdiAnalyticsDataset sources, the mining tags into this dataset.
        /// </summary>
        public void Copy(IAnalyticsDataset analyticsDatasetToCopy)
        {
            // The source is looked up by its Id in this dataset's workspace.
            var otherFdiDataset = this.FdiService.Fdi.GetDataset(analyticsDatasetToCopy.Id, this.Workspace);

            if (this.fdiDataset.Parameters != null)
            {
                this.fdiDataset.Parameters.CopyFrom(otherFdiDataset.Parameters);
                // Re-stamps the external dataset id with this layer's guid after the copy, so it
                // names this layer whatever CopyFrom brought over.
                this.SetTileLayerGuidIfAvailable();
            }

            this.IsAcquisitionEnabled = analyticsDatasetToCopy.IsAcquisitionEnabled;
            this.SegmentationSettingsName = analyticsDatasetToCopy.SegmentationSettingsName;
            this.CopyMiningTags(analyticsDatasetToCopy);
        }

        /// <summary>
        /// Sources of any other IAnalyticsDataset type leave this layer's mining tags untouched.
        /// </summary>
        private void CopyMiningTags(IAnalyticsDataset otherAnalyticsDataset)
        {
            if (otherAnalyticsDataset is FdiAnalyticsDataset fdiAnalyticsDataset)
            {
                this.analyticsLayerData.MineralogyProjectName = fdiAnalyticsDataset.MineralogyProjectName;
                this.analyticsLayerData.SurveyName = fdiAnalyticsDataset.SurveyName;
                this.analyticsLayerData.SampleName = fdiAnalyticsDataset.SampleName;
                this.analyticsLayerData.SampleWeight = fdiAnalyticsDataset.SampleWeight;
                this.analyticsLayerData.SizeFraction = fdiAnalyticsDataset.SizeFraction;
                this.analyticsLayerData.SizeFractionWeightPercent = fdiAnalyticsDataset.SizeFractionWeightPercent;
                this.analyticsLayerData.Replicate = fdiAnalyticsDataset.Replicate;
            }
        }

        /// <summary>
        /// These tag properties read straight from the layer data; they are written only through
        /// CopyMiningTags here.
        /// </summary>
        public string MineralogyProjectName => this.analyticsLayerData.MineralogyProjectName;

        public string SurveyName => this.analyticsLayerData.SurveyName;

        public string SampleName => this.analyticsLayerData.SampleName;

        public double SampleWeight => this.analyticsLayerData.SampleWeight;

        public string SizeFraction => this.analyticsLayerData.SizeFraction;

        public double? SizeFractionWeightPercent => this.analyticsLayerData.SizeFractionWeightPercent;

        public string Replicate => this.analyticsLayerData.Replicate;

        public void StartBatchAcquisition()
        {
            this.fdiDataset.StartBatchAcquisition();
        }

        public void StopBatchAcquisition()
        {
            this.fdiDataset.StopBatchAcquisition();
        }

        /// <summary>
        /// Same directory as StoreResultsFiles uses; an empty string for layers that are not tile
        /// layers.
        /// </summary>
        public string Workspace => this.GetExtraFilesDirectory(this.configurationProvider);

        /// <summary>
        /// Sets fdiDataset, and possibly analyticsLayerData, for the constructor; always ends by
        /// stamping the layer guid where the parameter allows it.
        /// </summary>
        private void GetfdiDataset()
        {
            if (this.analyticsLayerData != null)
            {
                // Looks up the device dataset by the id stored in the layer data; a missing
                // dataset returns null and leads to a new one.
                this.fdiDataset = this.FdiService.Fdi.GetDataset(this.FdiDatasetId, this.Workspace);

                if (this.fdiDataset == null)
                {
                    this.CreateNewFdiDataset();
                }
            }
            else
            {
                // Without layer data there is no stored id to read, since FdiDatasetId reads
                // through analyticsLayerData.
                this.CreateNewFdiDataset();
            }

            this.SetTileLayerGuidIfAvailable();
        }

        /// <summary>
        /// Replaces the layer data as well, so any earlier stored values are dropped, and records
        /// the new device dataset id in it.
        /// </summary>
        private void CreateNewFdiDataset()
        {
            this.fdiDataset = this.FdiService.Fdi.CreateDataset(this.Workspace);
            this.analyticsLayerData = this.AnalyticsLayerDataService.CreateLayerData(this.layer);
            this.FdiDatasetId = this.fdiDataset.Id;
        }

        /// <summary>
        /// Only writes when parameters exist and the external id parameter is present and
        /// available; otherwise nothing changes.
        /// </summary>
        private void SetTileLayerGuidIfAvailable()
        {
            if (this.fdiDataset.Parameters != null && this.fdiDataset.Parameters.ExternalDatasetId != null && this.fdiDataset.Parameters.ExternalDatasetId.IsAvailable)
            {
                this.fdiDataset.Parameters.ExternalDatasetId.Value = this.layer.Guid;
            }
        }

        /// <summary>
        /// A layer counts as mineralogy here when a provider is current, it supports integrated
        /// acquisition and acquisition is enabled on this dataset.
        /// </summary>
        private bool IsMineralogyTileLayer()
        {
            return (this.AnalyticsService?.Current != null) && this.AnalyticsService.Current.IntegratedAcquistionSupported && this.IsAcquisitionEnabled;
        }

        /// <summary>
        /// Prepares calibration and segmentation when needed, runs the device acquisition with
        /// retries, and returns the wrapped image results; the first result's metadata becomes this
        /// dataset's Metadata.
        /// </summary>
        public List<IImageResult> Acquire(AcquisitionParameters acquisitionParameters)
        {
            using (Properties.Performance.Log("Analytics dataset acquire"))
            {
                Maps.Plugins.Services.Log.Info($"Acquiring on dataset {this.fdiDataset.Id} with parameters {{X: {acquisitionParameters.X}, Y: {acquisitionParameters.Y}, Z: {acquisitionParameters.Z}");

                // Stays empty when there are no core images, and the device is then called with no
                // input files.
                var inputFiles = new List<string>();

                if (acquisitionParameters.CoreImages.Any())
                {
                    // All core image paths go to the device, but only the first image feeds BSE
                    // calibration and the pixel-size calculation.
                    ImageInfo coreImage = acquisitionParameters.CoreImages.First();
                    inputFiles = acquisitionParameters.CoreImages.Select(i => i.ImagePath).ToList();

                    if (this.IsMineralogyTileLayer())
                    {
                        var rawImage = coreImage.RawImage.Image.ToBitmap();

                        // Only apply BSE calibration if the instrument in use has BSE Calibration support and the tile layer is a Mineralogy tile layer
                        if (this.Configuration.Configuration.BseCalibrationSupported)
                        {
                            Maps.Plugins.Services.Log.Info("Running integrate acquisition mode. Core image used: " + coreImage.ImagePath);

                            Maps.Plugins.Services.Log.Info("Applying Bse calibration");
                            this.BseCalibrationService.ApplyCurrentCalibration(rawImage, coreImage.ImagePath);
                        }

                        // The segmentation settings for the fdi dataset is configured here
                        if (this.fdiDataset is Fdi.Bruker.FdiModel.DatasetModel.Dataset dataset)
                        {
                            ImageProcessing.SampleSegmentation.SampleSegmentationSettings sampleSegmentationSettings = null;

                            // Checked before any device call, so a missing name fails the whole
                            // acquisition at once without retries.
                            if (string.IsNullOrEmpty(this.SegmentationSettingsName))
                            {
                                throw new InvalidOperationException("Missing Segmentation Settings in Analytics Setup tab.");
                            }

                            sampleSegmentationSettings = this.SegmentationSettingsFileHandlerService.GetSettings(this.SegmentationSettingsName);
                            // The pixel size works out to hfw × 1,000,000 / image width; for hfw
                            // 0.0005 and a 1024-pixel-wide image that is 500 / 1024 ≈ 0.488.
                            var hfw = this.fdiDataset.Parameters.TileImageHfw.Value;
                            // A fractional threshold of 0.5 gives 127.5, which the short casts
                            // below truncate to 127.
                            var bseThreshold = this.fdiDataset.Parameters.BseThreshold.Value * 255;
                            var scalingInMicrons = rawImage.Width / hfw;
                            var pixelSize = scalingInMicrons / 1000000;
                            var pixelSizeInMicrons = 1 / pixelSize;
                            // Scaled by 1,000,000 in the same way as the pixel size, so both reach
                            // the segmentation settings in the same unit.
                            var grainSizeInMicrons = this.fdiDataset.Parameters.GrainSize.Value * 1000000;

                            // The particle splitter and grain segmentation get the same threshold,
                            // minimum size and pixel size.
                            sampleSegmentationSettings.ParticleSplitterSettings.BackgroundThreshold = (short)bseThreshold;
                            sampleSegmentationSettings.ParticleSplitterSettings.MinimumParticleSizeInMicrons = grainSizeInMicrons;
                            sampleSegmentationSettings.ParticleSplitterSettings.BsePixelSizeInMicrons = pixelSizeInMicrons;

                            sampleSegmentationSettings.GrainSegmentationSettings.BackgroundThreshold = (short)bseThreshold;
                            sampleSegmentationSettings.GrainSegmentationSettings.MinimumGrainSizeInMicrons = grainSizeInMicrons;
                            sampleSegmentationSettings.GrainSegmentationSettings.BsePixelSizeInMicrons = pixelSizeInMicrons;

                            dataset.SegmentationSettings = sampleSegmentationSettings;
                        }
                    }
                }

                // For broken file locks caused by AV or other watchdog processes affecting accessing the image file
                // Retry imaging acquisition for up to 5 times before erroring out
                IList<System.Guid> resultList = null;
                Fdi.Interface.Exceptions.FdiAcquisitionException savedException = null;
                int numRetries = 5;

                // Only FdiAcquisitionException is caught and retried; any other exception leaves
                // the loop and the method immediately, and attempts follow each other without
                // delay.
                for (int numTries = 1; numTries <= numRetries; numTries++)
                {
                    try
                    {
                        resultList = this.fdiDataset.Acquire(new FdiAcquisitionParameters() { X = acquisitionParameters.X, Y = acquisitionParameters.Y, Z = acquisitionParameters.Z, InputImageFiles = inputFiles });
                        // Clearing the saved exception marks success, so an error from an earlier
                        // attempt does not fail the call.
                        savedException = null;
                        break;
                    }
                    catch (Fdi.Interface.Exceptions.FdiAcquisitionException ex)
                    {
                        Maps.Plugins.Services.Log.Error("Error trying to perform FDI acquisition job: " + ex.Message + "\n\n" + string.Format("Attempt {0} out of {1}", numTries, numRetries), ex);
                        savedException = ex;
                    }
                }

                // Reached only after all five attempts failed; the device's recommendation, when
                // present, is appended to the message.
                if (savedException != null)
                {
                    var message = string.Format("Failed to successfully complete acquisition on tile ({0}, {1}) after {2} attempts.", acquisitionParameters.X, acquisitionParameters.Y, numRetries);

                    if (!string.IsNullOrEmpty(savedException.Recommendation))
                    {
                        message += "\n\n" + savedException.Recommendation;
                    }

                    throw new Exception(message, savedException);
                }

                // A successful call that returns null is treated as an error, while an empty list
                // passes and yields an empty result.
                if (resultList == null)
                {
                    var appName = "\"" + this.FdiService.Fdi.About?.ApplicationName + "\"";
                    Maps.Plugins.Services.Log.Info("Acquisition finished for " + appName + ". result: null");

                    throw new InvalidOperationException($"No images from Acquisition for X, Y, Z ({acquisitionParameters.X}, {acquisitionParameters.Y}, {acquisitionParameters.Z}). Please check if any images are acquired by {appName}.");
                }

                Maps.Plugins.Services.Log.Info($"Acquisition finished with {resultList.Count} results: {string.Join(", ", resultList)}");

                List<IImageResult> imageResults = new List<IImageResult>();

                foreach (var guid in resultList)
                {
                    Maps.Plugins.Services.Log.Info($"Getting image result {guid}...");
                    imageResults.Add(new FdiImageResult(this.fdiDataset.Results.GetImageResult(guid)));
                }

                // With no results or a first result without metadata, Metadata keeps its earlier
                // value; MetadataChanged is still raised below.
                if (imageResults.FirstOrDefault()?.Metadata != null)
                {
                    this.Metadata = imageResults.First().Metadata;
                }

                this.MetadataChanged?.Invoke(this, EventArgs.Empty);

                return imageResults;
            }
        }

        public event EventHandler MetadataChanged;

        public void Stop()
        {
            Maps.Plugins.Services.Log.Info("Acquisition STOP");

            this.fdiDataset.Stop();
        }

        public List<IChannel> Channels => this.GetChannels();

        /// <summary>
        /// Builds a new list on every access of Channels, one entry per device channel id in the
        /// order the device lists them.
        /// </summary>
        private List<IChannel> GetChannels()
        {
            var channels = new List<IChannel>();

            foreach (var channel in this.fdiDataset.Results.ChannelList)
            {
                var channelMetadata = this.fdiDataset.Results.ChannelMetadaByChannelId[channel];

                // Only red, green and blue are taken, so the channel color is opaque; the metadata
                // cast throws InvalidCastException if the device object is not a
                // Dictionary<string, object>.
                var analyticsChannelMetadata = new AnalyticsChannelMetadata(channelMetadata.Name, Color.FromRgb(channelMetadata.Color.R, channelMetadata.Color.G, channelMetadata.Color.B), channelMetadata.IsAdditive, (Dictionary<string, object>)channelMetadata.Metadata, channelMetadata.ChannelGroupGuid);

                channels.Add(new Channel(analyticsChannelMetadata, channel));
            }

            return channels;
        }

        public Dictionary<string, string> Metadata { get; private set; }

        #region Acquisition

        /// <summary>
        /// Reading CanAcquire also sets CanAcquireHint as a side effect, so the hint is current
        /// only after CanAcquire has been read.
        /// </summary>
        public bool CanAcquire => this.ValidateCanAcquire();

        /// <summary>
        /// Checks run in order (device, BSE calibration, export location, mining tags, aspect
        /// ratio) and the first failure sets its hint and returns false.
        /// </summary>
        private bool ValidateCanAcquire()
        {
            // While the job director is not idle, every check is skipped and the result is true
            // with an empty hint.
            if (this.JobDirector.State == JobState.Idle)
            {
                if (!this.fdiDataset.CanAcquire)
                {
                    // The device's own hint is passed through unchanged.
                    this.CanAcquireHint = this.fdiDataset.CanAcquireHint;
                    return false;
                }

                // Only check for BSE calibration if the tile layer being acquired from supports BSE Calibration
                if (this.Configuration.Configuration.BseCalibrationSupported && this.layer is ITileLayer tileLayer)
                {
                    // The calibration is found from the imaging settings that the layer's plugin
                    // consumer reports for this tile layer.
                    var analytics = this.AnalyticsService.GetAnalyticsConsumer(tileLayer.PluginGuid);
                    var imagingSettings = analytics.GetImagingSettingsForTileLayer(tileLayer);
                    var calibration = this.BseCalibrationService.GetCalibrationForImageSettings(imagingSettings);
                    if (calibration == null)
                    {
                        this.CanAcquireHint = "Missing BSE calibration for this tile set. Please calibrate this tile set from the analytics tab.";
                        return false;
                    }
                }

                // Only run valiations if Mineralogy is licensed and the tile layer is a Mineralogy tile layer
                if (this.IsMineralogyLicensed && this.IsMineralogyTileLayer())
                {
                    if (!this.MineralogyTileSetExportService.CurrentExportLocationIsValid())
                    {
                        this.CanAcquireHint = "Data Export Location is not setup or is invalid. Please update this in Options > Settings > Analytics.";
                        return false;
                    }

                    if (!this.analyticsLayerData.MiningTagsAreValid)
                    {
                        this.CanAcquireHint = "One or more mining tags are invalid. Please correct them in the analytics tab.";
                        return false;
                    }

                    // to validate scan resolution, both tile width and tile height needs to be checked
                    if (this.layer is ITileLayer tile)
                    {
                        // The aspect check compares scan resolutions only; the pixel count is not
                        // otherwise limited.
                        tile.GetScanResolution(out var scanResolutionX, out var scanResolutionY);
                        var targetAspectRatio = this.AnalyticsService.Current?.SelectedAspectRatio;
                        var correctRatio = true;
                        // For "3:2" a Y resolution of 1000 needs an X strictly between 1499 and
                        // 1501; for "8:7" a Y of 442 needs an X within 1 of 512. Any other value,
                        // including null, passes.
                        switch (targetAspectRatio)
                        {
                            case "8:7":
                                correctRatio = Math.Abs((((scanResolutionY * 512) / (double)442) - scanResolutionX)) < 1;
                                break;
                            case "3:2":
                                correctRatio = Math.Abs((((scanResolutionY * 3) / (double)2) - scanResolutionX)) < 1;
                                break;
                        }

                        if (!correctRatio)
                        {
                            this.CanAcquireHint = "Scan resolution is not the correct aspect ratio (" + targetAspectRatio + ").";
                            return false;
                        }
                    }
                }
            }

            // Reached when every check passed or the job director was busy; the hint is cleared in
            // both cases.
            this.CanAcquireHint = string.Empty;
            return true;
        }

        public event EventHandler CanAcquireChanged;

        public string CanAcquireHint { get; set; }
        #endregion

        #region Setup

        /// <summary>
        /// Returns null when the device setup gives no result; otherwise it reports the resolution
        /// and treats the provider as set up unless the device is in the PartlySetup state.
        /// </summary>
        public IAnalyticsSetupResult Setup()
        {
            using (var log = Properties.Performance.Log("AnalyticsDatasetSetup"))
            {
                var setupResults = this.fdiDataset.Setup();
                if (setupResults == null)
                {
                    return null;
                }
                // The dataset id is added to the performance log only on the success path.
                log.Parameter.Add(this.FdiDatasetId.ToString());
                return new AnalyticsSetupResult() { ResolutionWidth = setupResults.ResolutionWidth, ResolutionHeight = setupResults.ResolutionHeight, IsProviderSetupProperly = this.fdiDataset.State != Fdi.Interface.Dataset.SetupState.PartlySetup };
            }
        }

        public void Reset()
        {
            this.fdiDataset.Reset();
        }

        public string SetupHint => this.fdiDataset.SetupHint;

        public event EventHandler SetupHintChanged;

        public bool CanSetup => this.fdiDataset.CanSetup;

        #endregion

        /// <summary>
        /// Maps the device acquisition state one to one; a state not listed throws
        /// NotSupportedException.
        /// </summary>
        public AcquisitionState AcquisitionState
        {
            get
            {
                switch (this.fdiDataset.AcquisitionReporter.AcquisitionState)
                {
                    case Fdi.Interface.Dataset.AcquisitionReporter.AcquisitionState.Acquiring:
                        return AcquisitionState.Acquiring;
                    case Fdi.Interface.Dataset.AcquisitionReporter.AcquisitionState.Processing:
                        return AcquisitionState.Processing;
                    case Fdi.Interface.Dataset.AcquisitionReporter.AcquisitionState.Idle:
                        return AcquisitionState.Idle;
                    case Fdi.Interface.Dataset.AcquisitionReporter.AcquisitionState.Stopping:
                        return AcquisitionState.Stopping;
                    case Fdi.Interface.Dataset.AcquisitionReporter.AcquisitionState.Cancelled:
                        return AcquisitionState.Cancelled;
                    case Fdi.Interface.Dataset.AcquisitionReporter.AcquisitionState.Error:
                        return AcquisitionState.Error;
                    default:
                        throw new NotSupportedException();
                }
            }
        }

        public event EventHandler ProcessingFinished;

        public event EventHandler ChannelListChanged;

        public event EventHandler<IImageResult> onImageResultAvailable;

        public string AcquisitionDescription => this.fdiDataset.AcquisitionReporter.Description;

        public TimeSpan EstimatedTime => this.fdiDataset.AcquisitionReporter.EstimatedTime;

        public event EventHandler AcquisitionDescriptionChanged;

        public Guid Id => this.FdiDatasetId;

        /// <summary>
        /// Stored in the layer data, so Save persists it; the setter raises the changed event even
        /// when the value is unchanged.
        /// </summary>
        public bool IsAcquisitionEnabled
        {
            get => this.analyticsLayerData.IsAcquisitionEnabled;
            set
            {
                this.analyticsLayerData.IsAcquisitionEnabled = value;
                this.IsAcquisitionEnabledChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Backed by the layer data, so it throws if analyticsLayerData is null; GetfdiDataset
        /// avoids reading it in that case.
        /// </summary>
        private Guid FdiDatasetId
        {
            get => this.analyticsLayerData.FdiDatasetId;
            set => this.analyticsLayerData.FdiDatasetId = value;
        }

        /// <summary>
        /// Setting it raises SegmentationSettingsNameChanged every time; Acquire later loads the
        /// named settings.
        /// </summary>
        public string SegmentationSettingsName
        {
            get => this.analyticsLayerData.SegmentationSettingsName;
            set
            {
                this.analyticsLayerData.SegmentationSettingsName = value;
                this.SegmentationSettingsNameChanged?.Invoke();
            }
        }

        public event Action SegmentationSettingsNameChanged;

        public event EventHandler IsAcquisitionEnabledChanged;

        /// <summary>
        /// Copies each existing extra result file into the layer's data directory, creating the
        /// directory first and overwriting same-named files; missing source files are logged and
        /// skipped.
        /// </summary>
        private void StoreResultsFiles()
        {
            if (this.fdiDataset.Results.ExtraFiles?.Count > 0)
            {
                // Uses the provider passed at construction, which may be null and then falls back
                // in GetExtraFilesDirectory.
                var path = this.GetExtraFilesDirectory(this.configurationProvider);
                if (!System.IO.Directory.Exists(path))
                {
                    System.IO.Directory.CreateDirectory(path);
                }

                foreach (var resultFile in this.fdiDataset.Results.ExtraFiles)
                {
                    if (System.IO.File.Exists(resultFile.File))
                    {
                        var fileName = System.IO.Path.GetFileName(resultFile.File);
                        System.IO.File.Copy(resultFile.File, System.IO.Path.Combine(path, fileName), true);
                    }
                    else
                    {
                        Maps.Plugins.Services.Log.Error("fdi dataset has extra file that doesnt exist. Filename: " + resultFile.File);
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
            if (projectConfigurationProvider == null)
            {
                projectConfigurationProvider = this.ConfigurationProvider;
            }

            var path = "";
            if (this.layer is ITileLayer tileLayer)
            {
                path = this.AnalyticsDatasetStorageService.GetDataLocationForTileLayer(tileLayer, projectConfigurationProvider);
            }

            return path;
        }

        /// <summary>
        /// Persists the layer data, which holds the device dataset id, flags, segmentation settings
        /// name and mining tags, under the analytics plugin id.
        /// </summary>
        public void Save(IConfigurationProvider projectConfigurationProvider = null)
        {
            if (projectConfigurationProvider == null)
            {
                projectConfigurationProvider = this.ConfigurationProvider;
            }

            // The layer is passed through an as-cast, so a layer that does not implement
            // ILayerPluginInfo is passed as null.
            projectConfigurationProvider.StoreLayerData(Properties.PluginIds.AnalyticsPlugin, this.layer as ILayerPluginInfo, this.analyticsLayerData);
        }

        public List<IAnalyticsChannelGroup> ChannelGroups => this.GetChannelGroups();

        /// <summary>
        /// Returns an empty list when there is no device dataset, no results object or no group
        /// list.
        /// </summary>
        private List<IAnalyticsChannelGroup> GetChannelGroups()
        {
            var channelGroups = new List<IAnalyticsChannelGroup>();

            if (this.fdiDataset?.Results?.ChannelGroupList != null)
            {
                foreach (var channelGroup in this.fdiDataset.Results.ChannelGroupList)
                {
                    channelGroups.Add(new AnalyticsChannelGroup(channelGroup.DisplayName, channelGroup.Guid));
                }
            }

            return channelGroups;
        }

        #region IDisposable Support

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Removes the two results handlers from the current device dataset when called from
        /// Dispose; the finalizer path does nothing, since other objects may already have been
        /// finalized.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.fdiDataset.Results.ChannelListChanged -= this.Results_ChannelListChanged;
                this.fdiDataset.Results.ImageResultAvailable -= this.Results_ImageResultAvailable;
            }
        }

        ~FdiAnalyticsDataset()
        {
            this.Dispose(false);
        }

        #endregion
    }
}
