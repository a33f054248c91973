/*
 * Adapts a Velox dataset to the plugin's IAnalyticsDataset for one layer. The constructor loads
 * the layer's analytics layer data, finds the Velox dataset whose id that data stores or creates a
 * new one, and then forwards Velox events (state, description, channel list, image results, setup
 * and acquire hints) as this object's own events. Acquire retries the Velox acquisition, wraps
 * each returned result in a VeloxImageResult and takes dataset metadata from the first one. When
 * acquisition leaves the Initializing and Acquiring states, extra result files are copied into the
 * tile layer's data directory. Save persists the layer data, which carries the Velox dataset id
 * for the next construction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Rendario.Applications.Common.Services.PerformanceLoggingService;
using Fei.Types;
using Fei.Types.DataTransferObjects;
using Maps.Analytics.Plugin.Services.AnalyticsDatasetStorageService;
using Maps.Analytics.Plugin.Services.AnalyticsLayerDataService;
using Maps.Analytics.Plugin.Services.BseCalibrationService;
using Maps.Analytics.Plugin.Services.ConfigurationService;
using Maps.Analytics.Plugin.Services.VeloxService;
using Maps.Analytics.Plugin.Properties;
using Log = Maps.Plugins.Services.Log;
using Maps.Analytics.Velox.Model.DatasetModel;
using Maps.Common.PerseusBase;
using Maps.Common.Utils.Extensions;
using Maps.Plugins.Data.Models;
using Maps.Plugins.Interfaces;
using Maps.Analytics.Plugin.Services;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.AnalyticsService;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset.AnalyticsDatasetParameters;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.TileLayer.LayerData;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.TileLayer.Segmentation;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.TileLayer.Template;
using Maps.Plugins.Interfaces.Services.CoordinateServices.IntialConsistency;
using Maps.Plugins.Services;
using Fei.Applications.Perseus.Base.Types;
using VeloxResults = Maps.Analytics.Velox.Interface.Dataset.Results;
using Fei.Applications.NanoMineral.Database.Fluent3;
using Maps.Analytics.Velox.Interface.AcquisitionReporter;
using Maps.Analytics.Velox.Interface.Dataset;
using Maps.Analytics.Velox.Interface.Exceptions;
using Maps.Analytics.Velox.Model.Exceptions;
using Maps.Plugins.Services.AnnotationService;
using Maps.Plugins.Services.TileLayerList;
using AcquisitionState = Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset.AcquisitionState;

namespace Maps.Analytics.Plugin.PublicServices.AnalyticsProvider.Dataset
{
    public class VeloxAnalyticsDataset : IAnalyticsDataset, IDisposable
    {
        /// <summary>
        /// Set during construction by GetVeloxDataset. Most members dereference it without a null
        /// check, so it must be non-null once the constructor returns.
        /// </summary>
        private IVeloxDataset veloxDataset;
        private readonly ILayer layer;
        /// <summary>
        /// Not readonly because CreateNewVeloxDataset replaces it with fresh layer data. Its
        /// FdiDatasetId is what links the layer to its Velox dataset.
        /// </summary>
        private IAnalyticsLayerData analyticsLayerData;
        /// <summary>
        /// Optional project provider passed to the constructor. It may be null, in which case
        /// GetExtraFilesDirectory falls back to the service-resolved ConfigurationProvider.
        /// </summary>
        private readonly IConfigurationProvider configurationProvider;

        /// <summary>
        /// Each service property resolves through AnalyticsServices on every access, so whatever
        /// registration is current at that moment is used.
        /// </summary>
        private IVeloxService VeloxService
        {
            get { return AnalyticsServices.Get<IVeloxService>(); }
        }

        private IAnalyticsLayerDataService AnalyticsLayerDataService
        {
            get { return AnalyticsServices.Get<IAnalyticsLayerDataService>(); }
        }

        private IAnalyticsDatasetStorageService AnalyticsDatasetStorageService
        {
            get { return AnalyticsServices.Get<IAnalyticsDatasetStorageService>(); }
        }

        private IConfigurationProvider ConfigurationProvider
        {
            get { return AnalyticsServices.Get<IConfigurationProvider>(); }
        }

        private IConfigurationService Configuration
        {
            get { return AnalyticsServices.Get<IConfigurationService>(); }
        }

        private IBseCalibrationService BseCalibrationService
        {
            get { return AnalyticsServices.Get<IBseCalibrationService>(); }
        }

        private IAnalyticsService AnalyticsService
        {
            get { return AnalyticsServices.Get<IAnalyticsService>(); }
        }
        
        private IAcquisitionJobDirector JobDirector
        {
            get { return AnalyticsServices.Get<IAcquisitionJobDirector>(); }
        }

        /// <summary>
        /// Maps the Velox reporter state one to one onto the plugin enum. Any value outside the six
        /// handled ones throws NotSupportedException.
        /// </summary>
        public AcquisitionState AcquisitionState
        {
            get
            {
                switch (veloxDataset.AcquisitionReporter.AcquisitionState)
                {
                    case VeloxAcquisitionState.Finished:
                        return AcquisitionState.Finished;
                    case VeloxAcquisitionState.Stopped:
                        return AcquisitionState.Stopped;
                    case VeloxAcquisitionState.None:
                        return AcquisitionState.None;
                    case VeloxAcquisitionState.Initializing:
                        return AcquisitionState.Initializing;
                    case VeloxAcquisitionState.Stopping:
                        return AcquisitionState.Stopping;
                    case VeloxAcquisitionState.Acquiring:
                        return AcquisitionState.Acquiring;
                    default:
                        throw new NotSupportedException();
                }
            }
        }

        public string AcquisitionDescription
        {
            get { return veloxDataset.AcquisitionReporter.Description; }
        }

        /// <summary>
        /// Stored in the layer data rather than in this object, so Save persists it.
        /// CreateNewVeloxDataset sets it to the new Velox dataset's id.
        /// </summary>
        public Guid Id
        {
            get { return analyticsLayerData.FdiDatasetId; }
            set { analyticsLayerData.FdiDatasetId = value; }
        }

        /// <summary>
        /// The setter always raises IsAcquisitionEnabledChanged, even when the value does not
        /// change.
        /// </summary>
        public bool IsAcquisitionEnabled
        {
            get { return analyticsLayerData.IsAcquisitionEnabled; }
            set
            {
                analyticsLayerData.IsAcquisitionEnabled = value;
                IsAcquisitionEnabledChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        
        public bool CanSetup => veloxDataset.CanSetup;

        public string SetupHint => veloxDataset.SetupHint;

        /// <summary>
        /// Returns false only when the job director is idle and Velox says it cannot acquire; while
        /// a job is running it reports true regardless. The getter also writes CanAcquireHint,
        /// copying the Velox hint when returning false and clearing it when returning true, so read
        /// this property before reading the hint.
        /// </summary>
        public bool CanAcquire
        {
            get
            {
                if (JobDirector.State == JobState.Idle && !veloxDataset.CanAcquire)
                {
                    CanAcquireHint = veloxDataset.CanAcquireHint;
                    return false;
                }

                CanAcquireHint = string.Empty;
                return true;
            }
        }

        public string CanAcquireHint { get; set; }

        /// <summary>
        /// Builds a new list on each read by pairing every id in ChannelList with its entry in
        /// ChannelMetadataByChannelId. The Velox metadata object must be a Dictionary&lt;string,
        /// object&gt; at runtime, or the cast throws InvalidCastException.
        /// </summary>
        public List<IChannel> Channels
        {
            get
            {
                var channels = new List<IChannel>();
                foreach (var channelId in veloxDataset.Results.ChannelList)
                {
                    var channelMetaData = veloxDataset.Results.ChannelMetadataByChannelId[channelId];
                    var analyticsChannelMetadata = new AnalyticsChannelMetadata(
                        channelMetaData.Name, 
                        System.Windows.Media.Color.FromRgb(channelMetaData.Color.R, channelMetaData.Color.G, channelMetaData.Color.B), 
                        channelMetaData.IsAdditive, 
                        (Dictionary<string, object>)channelMetaData.Metadata,
                        channelMetaData.ChannelGroupGuid);
                    channels.Add(new Channel(analyticsChannelMetadata, channelId));
                }
                return channels;
            }
        }

        public List<IAnalyticsChannelGroup> ChannelGroups
        {
            get
            {
                var channelGroups = new List<IAnalyticsChannelGroup>();
                // Unlike Channels, this is null-safe: a missing dataset, results object or group
                // list yields an empty list.
                if (veloxDataset?.Results?.ChannelGroupList != null)
                {
                    foreach (var channelGroup in veloxDataset.Results.ChannelGroupList)
                    {
                        channelGroups.Add(new AnalyticsChannelGroup(channelGroup.DisplayName, channelGroup.Guid));
                    }
                }
                return channelGroups;
            }
        }

        /// <summary>
        /// Null until an Acquire whose first image result carries metadata; each such acquire
        /// replaces it with that result's dictionary.
        /// </summary>
        public Dictionary<string, string> Metadata { get; private set; }

        /// <summary>
        /// Velox offers no dataset parameters or processing recipe, so these members return fixed
        /// values.
        /// </summary>
        public IAnalyticsDatasetParameters DatasetParameters => null;

        public bool HasNanominRecipeSelected => false;
        public string NanominProcessingRecipe => string.Empty;

        /// <summary>
        /// The setter always raises SegmentationSettingsNameChanged, even when the value does not
        /// change.
        /// </summary>
        public string SegmentationSettingsName
        {
            get { return analyticsLayerData.SegmentationSettingsName; }
            set
            {
                analyticsLayerData.SegmentationSettingsName = value;
                SegmentationSettingsNameChanged?.Invoke();
            }
        }

        /// <summary>
        /// Uses the constructor's provider, with the same fallback as GetExtraFilesDirectory. It is
        /// an empty string when the layer is not a tile layer.
        /// </summary>
        public string Workspace
        {
            get { return GetExtraFilesDirectory(configurationProvider); }
        }


        public TimeSpan EstimatedTime => veloxDataset.AcquisitionReporter.EstimatedTime;

        public event Action SegmentationSettingsNameChanged;
        public event EventHandler MetadataChanged;
        public event EventHandler SetupHintChanged;
        public event EventHandler CanAcquireChanged;
        public event EventHandler ProcessingFinished;
        public event EventHandler ChannelListChanged;
        public event EventHandler<IImageResult> onImageResultAvailable;
        public event EventHandler AcquisitionDescriptionChanged;
        public event EventHandler IsAcquisitionEnabledChanged;

        public VeloxAnalyticsDataset(ILayer layer, IConfigurationProvider configurationProvider = null)
        {
            this.layer = layer;
            this.configurationProvider = configurationProvider;

            // Must run before GetVeloxDataset, which reads Id from this layer data.
            // GetVeloxDataset may replace both the layer data and the Velox dataset, so the
            // subscriptions below attach to whatever it leaves in place.
            analyticsLayerData = AnalyticsLayerDataService.GetLayerData(layer);
            GetVeloxDataset();
            
            // Mining tag validity, Velox CanAcquire and the Velox acquire hint all surface as this
            // object's single CanAcquireChanged event.
            analyticsLayerData.MiningTagsAreValidChanged += (sender, args) => { CanAcquireChanged?.Invoke(this, EventArgs.Empty); };

            veloxDataset.CanAcquireChanged += (sender, args) => { CanAcquireChanged?.Invoke(this, EventArgs.Empty); };
            veloxDataset.CanAcquireHintChanged += (sender, args) => { CanAcquireChanged?.Invoke(this, EventArgs.Empty); };
            veloxDataset.SetupHintChanged += (sender, args) => { SetupHintChanged?.Invoke(this, EventArgs.Empty); };

            veloxDataset.AcquisitionReporter.StateChanged += AcquisitionReporter_StateChanged;
            veloxDataset.AcquisitionReporter.DescriptionChanged += AcquisitionReporterOnDescriptionChanged;
            veloxDataset.Results.ChannelListChanged += Results_ChannelListChanged;
            veloxDataset.Results.ImageResultAvailable += Results_ImageResultAvailable;

            // Only tile layers track the aspect-ratio setting. The provider-changed hook
            // reattaches to each newly current provider, and the immediate call covers a provider
            // that is already current.
            if (layer is ITileLayer)
            {
                AnalyticsService.AnalyticsProviderChanged += (o, e) => { HookUpToAspectRatioSettingChanging(); };

                if (AnalyticsService.Current != null)
                {
                    HookUpToAspectRatioSettingChanging();
                }
            }
        }

        /// <summary>
        /// Returns null when Velox returns no setup result, and in that case the dataset id is not
        /// logged. Resolution comes from Velox; IsProviderSetupProperly is false only when the
        /// dataset's setup state is Failed.
        /// </summary>
        public IAnalyticsSetupResult Setup()
        {
            using (var log = Properties.Performance.Log("AnalyticsDatasetSetup"))
            {
                var result = VeloxService.VeloxManager.SetupDataset(veloxDataset);
                if (result == null)
                    return null;

                var analyticsSetupResult = new AnalyticsSetupResult
                {
                    ResolutionWidth = result.ResolutionWidth,
                    ResolutionHeight = result.ResolutionHeight,
                    IsProviderSetupProperly = veloxDataset.State != VeloxSetupState.Failed,
                };

                log.Parameter.Add(Id.ToString());
                return analyticsSetupResult;
            }
        }

        public void Reset()
        {
            veloxDataset?.Reset();
        }

        /// <summary>
        /// Only VeloxAcquisitionException is retried; any other exception escapes at once. After a
        /// success, the Velox result ids are resolved to image results in the order they were
        /// returned.
        /// </summary>
        public List<IImageResult> Acquire(AcquisitionParameters acquisitionParameters)
        {
            using (Properties.Performance.Log("Analytics dataset acquire"))
            {
                Log.Info($"Acquiring on dataset {veloxDataset.Id} with parameters " +
                         $"{{X: {acquisitionParameters.X}, Y: {acquisitionParameters.Y}, Z: {acquisitionParameters.Z}");
                
                List<Guid> results = null;


                // attempts starts at 1, so the loop runs at most maxAttempts times. A success
                // clears exception and breaks, so exception is non-null afterwards only when all
                // five attempts threw.
                int maxAttempts = 5;
                int attempts = 1;
                VeloxAcquisitionException exception = null;
                while (attempts <= maxAttempts)
                {
                    try
                    {
                        results = VeloxService.VeloxManager.AcquireDataset(veloxDataset,
                            new VeloxAcquisitionParameters
                            {
                                X = acquisitionParameters.X,
                                Y = acquisitionParameters.Y,
                                Z = acquisitionParameters.Z,

                            });
                        exception = null;
                        break;
                    }
                    catch (VeloxAcquisitionException e)
                    {
                        Log.Error($"Error trying to perform FDI acquisition job: {e.Message}\n\n" +
                                  $"Attempt {attempts} out of {maxAttempts}", e);
                        exception = e;

                        attempts++;
                    }
                }

                // The last exception becomes the inner exception. Its Recommendation, when
                // present, is appended to the message after a blank line.
                if (exception != null)
                {
                    string message = $"Failed to successfully complete acquisition on tile " +
                                     $"({acquisitionParameters.X}, {acquisitionParameters.Y}) after {maxAttempts} attempts.";

                    if (!string.IsNullOrEmpty(exception.Recommendation))
                    {
                        message += "\n\n" + exception.Recommendation;
                    }

                    throw new Exception(message, exception);
                }

                // A null list means Velox completed without reporting images, which is treated as
                // an error. An empty list passes through and produces an empty result.
                if (results == null)
                {
                    string app = "\"" + VeloxService.ProviderApplicationName + "\"";
                    Log.Info($"Acquisition finished for {app}. result: null");
                    throw new InvalidOperationException(
                        $"No images from Acquisition for X, Y, Z ({acquisitionParameters.X}, {acquisitionParameters.Y}" +
                        $", {acquisitionParameters.Z}). Please check if any images are acquired by {app}."
                    );
                }

                Log.Info($"Acquisition finished with {results.Count} results: {string.Join(", ", results)}");

                var imageResults = new List<IImageResult>();
                foreach (var resultId in results)
                {
                    Log.Info($"Getting image result {resultId}...");
                    imageResults.Add(new VeloxImageResult(veloxDataset.Results.GetImageResult(resultId)));
                }

                // Dataset metadata comes from the first image result only. If there are no results
                // or that result's metadata is null, the previous Metadata stays, yet
                // MetadataChanged is still raised.
                if (imageResults.FirstOrDefault()?.Metadata != null)
                {
                    Metadata = imageResults.First().Metadata;
                }

                MetadataChanged?.Invoke(this, EventArgs.Empty);

                return imageResults;
            }

        }

        /// <summary>
        /// Delegates to the Velox manager; any state changes it causes arrive through
        /// AcquisitionReporter_StateChanged.
        /// </summary>
        public void Stop()
        {
            Log.Info("Acquisition STOP");
            VeloxService.VeloxManager.StopDatasetAcquisition(veloxDataset);
        }

        /// <summary>
        /// Falls back to the service-resolved provider when none is passed. Only tile layers have a
        /// data location; any other layer gets an empty string.
        /// </summary>
        public string GetExtraFilesDirectory(IConfigurationProvider projectConfigurationProvider = null)
        {
            if (projectConfigurationProvider == null)
            {
                projectConfigurationProvider = ConfigurationProvider;
            }

            string extraFilesDirectory = "";

            var tileLayer = layer as ITileLayer;
            if (tileLayer != null)
            {
                extraFilesDirectory = 
                    AnalyticsDatasetStorageService.GetDataLocationForTileLayer(tileLayer, projectConfigurationProvider);

            }

            return extraFilesDirectory;
        }

        /// <summary>
        /// Writes the layer data, including the Velox dataset id held in FdiDatasetId, under the
        /// analytics plugin id. The layer is cast with as, so a layer that does not implement
        /// ILayerPluginInfo is passed as null.
        /// </summary>
        public void Save(IConfigurationProvider projectConfigurationProvider = null)
        {
            if (projectConfigurationProvider == null)
            {
                projectConfigurationProvider = ConfigurationProvider;
            }

            projectConfigurationProvider.StoreLayerData(PluginIds.AnalyticsPlugin, layer as ILayerPluginInfo, analyticsLayerData);
            
        }

        /// <summary>
        /// Copies only the acquisition flag and the segmentation settings name, and does so through
        /// the setters, so both change events fire.
        /// </summary>
        public void Copy(IAnalyticsDataset analyticsDataset)
        {
            IsAcquisitionEnabled = analyticsDataset.IsAcquisitionEnabled;
            SegmentationSettingsName = analyticsDataset.SegmentationSettingsName;
        }

        /// <summary>
        /// Velox datasets reject templates and batch acquisition; this method and the two below
        /// always throw NotSupportedException.
        /// </summary>
        public void ApplyTemplate(IAnalyticsTemplate analyticsTemplate)
        {
            throw new NotSupportedException("Templates are not supported by Velox.");
        }

        public void StartBatchAcquisition()
        {
            throw new NotSupportedException("Batch acquisition is not supported by Velox.");
        }

        public void StopBatchAcquisition()
        {
            throw new NotSupportedException("Batch acquisition is not supported by Velox.");
        }

        /// <summary>
        /// Reuses the Velox dataset whose id the layer data holds. If there is no layer data, or
        /// Velox returns no dataset for that id, a new dataset and new layer data are created.
        /// </summary>
        private void GetVeloxDataset()
        {
            //analyticsLayerData is loaded and Velox has the Id stored
            if (analyticsLayerData != null)
            {
                veloxDataset = VeloxService.GetDataset(Id);

                if (veloxDataset != null)
                {
                    return;
                }
            }

            CreateNewVeloxDataset();
        }

        /// <summary>
        /// The layer data is created after the dataset, and the dataset's id is then written into
        /// it through Id, which links the two for Save.
        /// </summary>
        private void CreateNewVeloxDataset()
        {
            veloxDataset = VeloxService.CreateDataset();
            analyticsLayerData = AnalyticsLayerDataService.CreateLayerData(layer);
            Id = veloxDataset.Id;

        }

        /// <summary>
        /// Each forwarded Velox result is wrapped in a new VeloxImageResult, so handlers receive
        /// the plugin interface rather than the Velox type.
        /// </summary>
        private void Results_ImageResultAvailable(object sender, VeloxResults.IImageResult result)
        {
            onImageResultAvailable?.Invoke(this, new VeloxImageResult(result));
        }

        private void Results_ChannelListChanged(object sender, EventArgs e)
        {
            ChannelListChanged?.Invoke(this, EventArgs.Empty);
        }

        private void AcquisitionReporterOnDescriptionChanged(object sender, EventArgs e)
        {
            AcquisitionDescriptionChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Any state other than Initializing or Acquiring (Finished, Stopped, Stopping or None)
        /// counts as processing finished. Listeners are notified first, then the extra files are
        /// copied. The copy can therefore run more than once per acquisition, for example on
        /// Stopping and again on Stopped.
        /// </summary>
        private void AcquisitionReporter_StateChanged(object sender, EventArgs e)
        {
            if ((veloxDataset.AcquisitionReporter.AcquisitionState != VeloxAcquisitionState.Initializing)
                && (veloxDataset.AcquisitionReporter.AcquisitionState != VeloxAcquisitionState.Acquiring))
            {
                ProcessingFinished?.Invoke(this, EventArgs.Empty);
                StoreResultsFiles();
            }
        }

        /// <summary>
        /// Bound to the provider's SelectedAspectRatioChanged. A change in aspect ratio may change
        /// whether acquisition is allowed, so it is reported as CanAcquireChanged.
        /// </summary>
        private void ValidateAnalyticsAspectRatio(object sender, System.EventArgs e)
        {
            CanAcquireChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Only providers that support integrated acquisition are watched. Removing the handler
        /// before adding it keeps a single subscription when this runs again for the same provider.
        /// </summary>
        private void HookUpToAspectRatioSettingChanging()
        {
            if (AnalyticsService.Current != null)
            {
                if (AnalyticsService.Current.IntegratedAcquistionSupported)
                {
                    AnalyticsService.Current.SelectedAspectRatioChanged -= ValidateAnalyticsAspectRatio;
                    AnalyticsService.Current.SelectedAspectRatioChanged += ValidateAnalyticsAspectRatio;
                }
            }
        }

        /// <summary>
        /// Does nothing when Velox reports no extra files. Files are copied flat into the directory
        /// by file name with overwrite enabled, so a file with the same name as an earlier one
        /// replaces it. Missing source files are logged and skipped.
        /// </summary>
        private void StoreResultsFiles()
        {
            if (veloxDataset.Results.ExtraFiles?.Count > 0)
            {
                // Get container directory to store velox results in
                var directory = GetExtraFilesDirectory(configurationProvider);
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                foreach (var resultFile in veloxDataset.Results.ExtraFiles)
                {
                    if (File.Exists(resultFile.File))
                    {
                        var fileName = Path.GetFileName(resultFile.File);
                        File.Copy(resultFile.File, Path.Combine(directory, fileName), true);
                    }
                    else
                    {
                        Log.Error("Velox dataset has extra file that does not exist. Filename: " + resultFile.File);
                    }
                }
            }
        }

        /// <summary>
        /// Unsubscribes the Velox handlers, then suppresses finalization because the managed
        /// cleanup is already done.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the Results and acquisition reporter handlers are removed here. The other
        /// subscriptions made in the constructor stay attached.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                veloxDataset.AcquisitionReporter.StateChanged -= AcquisitionReporter_StateChanged;
                veloxDataset.AcquisitionReporter.DescriptionChanged -= AcquisitionReporterOnDescriptionChanged;

                // free the resources that managed code directly references
                veloxDataset.Results.ChannelListChanged -= Results_ChannelListChanged;

                // Use Dispose() to unsubscribe from event handlers. Otherwise object can't be garbage 
                // collected, even if initial Action<> was assigned to null.
                veloxDataset.Results.ImageResultAvailable -= Results_ImageResultAvailable;
            }
        }

        /// <summary>
        /// The finalizer passes false, so no event handlers are touched on the finalization path.
        /// </summary>
        ~VeloxAnalyticsDataset()
        {
            Dispose(false);
        }

    }
}
