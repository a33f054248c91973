/*
 * Adapts the Fdi service to the analytics provider interface that the rest of the plugin calls.
 * Each collaborating service is looked up from AnalyticsServices on every access rather than
 * stored, so the class always talks to whatever instance is currently registered. Fdi
 * connection-status changes, provider changes and configuration changes are re-raised as this
 * provider's own events. Datasets are cached in memory by the Fdi dataset id stored in each
 * layer's layer data: they are created on first request through GetDataset or GetFdiDatasetId and
 * reused afterwards. Template work goes to TemplateService, and after stitching
 * PerformPostProcessing may queue a mineralogy export job.
 */
using Fdi.Interface;
using Fdi.Interface.Dataset;
using Maps.Analytics.Plugin.PublicServices.AnalyticsProvider.Dataset;
using Maps.Analytics.Plugin.Services;
using Maps.Analytics.Plugin.Services.AnalyticsLayerDataService;
using Maps.Analytics.Plugin.Services.ConfigurationService;
using Maps.Analytics.Plugin.Services.FdiService;
using Maps.Analytics.Plugin.Services.TemplateService;
using Maps.Analytics.Plugin.Jobs;
using Maps.Licensing.Interfaces;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Data.ImagingData;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.TileLayer.LayerData;
using Maps.Common.PerseusBase;
using System;
using System.Collections.Generic;
using Fdi.Utils;
using AnalyticsHealthStatus = Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.AnalyticsHealthStatus;
using ConnectedStatus = Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.ConnectedStatus;

namespace Maps.Analytics.Plugin.PublicServices.AnalyticsProvider
{
    public class FdiAnalyticsProvider : IFdiAnalyticsProvider, IAnalyticsProvider
    {
        /// <summary>
        /// Keyed by the Fdi dataset id from the layer's layer data, not by the layer's own guid.
        /// Nothing in this class removes entries, so a cached dataset stays for the provider's
        /// lifetime.
        /// </summary>
        private readonly Dictionary<Guid, IAnalyticsDataset> datasetById = new Dictionary<Guid, IAnalyticsDataset>();

        /// <summary>
        /// These service properties resolve on each read, so a replaced service registration takes
        /// effect without rebuilding the provider.
        /// </summary>
        private IAnalyticsPlugin AnalyticsPlugin => AnalyticsServices.Get<IAnalyticsPlugin>();

        private IAnalyticsLayerDataService AnalyticsLayerDataService => AnalyticsServices.Get<IAnalyticsLayerDataService>();

        private ITemplateService TemplateService => AnalyticsServices.Get<ITemplateService>();

        private ILayersManagerService LayersManagerService => AnalyticsServices.Get<ILayersManagerService>();

        private IConfigurationService ConfigurationService => AnalyticsServices.Get<IConfigurationService>();

        private IProcessingJobDirector ProcessingJobDirector => AnalyticsServices.Get<IProcessingJobDirector>();

        private ILicenseService LicenseService => AnalyticsServices.Get<ILicenseService>();

        private IFdiService FdiService => AnalyticsServices.Get<IFdiService>();

        public bool IsTemplatesAvailable => FdiService.IsDatasetCloningSupported;

        public bool IsAvailable => FdiService.Fdi != null;

        /// <summary>
        /// IsAvailable is checked first, so Fdi is not dereferenced while it is null.
        /// </summary>
        public bool IntegratedAcquistionSupported => IsAvailable && FdiService.Fdi.HasDatasetParameters;

        public IAnalyticsProviderService ProviderService => FdiService;

        public string SelectedAspectRatio
        {
            // Reading this property has a side effect: a null ratio is written back into the
            // configuration as "8:7" before it is returned.
            get
            {
                // If null set it to the default
                if (ConfigurationService.Configuration.AspectRatio == null)
                    ConfigurationService.Configuration.AspectRatio = "8:7";

                return ConfigurationService.Configuration.AspectRatio;
            }
        }

        public event EventHandler SelectedAspectRatioChanged;

        public event EventHandler ProviderChanged;

        public event EventHandler StatusChanged;

        /// <summary>
        /// The status handler is attached here only if an Fdi already exists; otherwise
        /// FdiService_FdiChanged attaches it once a provider appears.
        /// </summary>
        public FdiAnalyticsProvider()
        {
            // Link a handler for fdi status changes
            if (FdiService.Fdi != null)
                FdiService.ConnectedStatusChanged += FdiService_StatusChanged;

            // Link a handler to fdi changes
            FdiService.ProviderChanged += FdiService_FdiChanged;

            ConfigurationService.Configuration.Changed += Configuration_Changed;
        }

        public IAnalyticsTemplate GetTemplate(Guid mapsTemplateId)
        {
            return TemplateService.GetTemplate(mapsTemplateId);
        }

        public bool HasTemplate(Guid mapsTemplateId)
        {
            return TemplateService.HasTemplate(mapsTemplateId);
        }

        private void FdiService_StatusChanged(object sender, EventArgs e)
        {
            // Connected status changed -> forward event to subscribers
            StatusChanged?.Invoke(this, EventArgs.Empty);
        }

        private void FdiService_FdiChanged(object sender, EventArgs e)
        {
            // Add the status changed handler to the new Fdi
            if (FdiService.Fdi != null)
            {
                // Removing before adding leaves exactly one subscription, so repeated provider
                // changes do not make StatusChanged fire several times for one status change.
                FdiService.ConnectedStatusChanged -= FdiService_StatusChanged;
                FdiService.ConnectedStatusChanged += FdiService_StatusChanged;
            }

            // Fdi changed -> forward event to subscribers
            ProviderChanged?.Invoke(this, EventArgs.Empty);
        }

        private void Configuration_Changed(object sender, EventArgs e)
        {
            // Propagate event
            SelectedAspectRatioChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// With no Fdi the result is Disabled, whatever status the service reports; otherwise the
        /// service status is mapped one to one.
        /// </summary>
        public AnalyticsHealthStatus GetHealthStatus()
        {
            if (IsAvailable)
                return TranslateHealthStatus(FdiService.ConnectedStatus);

            return AnalyticsHealthStatus.Disabled;
        }

        private AnalyticsHealthStatus TranslateHealthStatus(ConnectedStatus fdiStatus)
        {
            switch (fdiStatus)
            {
                case ConnectedStatus.Connecting:
                    return AnalyticsHealthStatus.Connecting;
                case ConnectedStatus.Disconnected:
                    return AnalyticsHealthStatus.Disconnected;
                case ConnectedStatus.Connected:
                    return AnalyticsHealthStatus.Connected;
                case ConnectedStatus.Disabled:
                    return AnalyticsHealthStatus.Disabled;
                // Any status value not listed throws instead of falling back to a default, so a
                // new status value must be added to this switch.
                default:
                    throw new NotImplementedException(string.Format("missing implementation for translating provider status: {0}", fdiStatus));
            }
        }

        public bool IsAcquisitionLicensed => AnalyticsPlugin.IsLicensed;

        public IAnalyticsTemplate CreateTemplate(Guid mapsTemplateId, IAnalyticsDataset analyticsDataset)
        {
            return TemplateService.CreateTemplate(mapsTemplateId, analyticsDataset);
        }

        public void SaveTemplate(Guid mapsTemplateId, IAnalyticsDataset analyticsDataset)
        {
            TemplateService.SaveTemplate(mapsTemplateId, analyticsDataset);
        }

        /// <summary>
        /// With no layer data yet, the dataset is built only for its side effect of giving the
        /// layer layer data and an id. The second GetLayerData call reads that id, which becomes
        /// both the cache key and the return value. No configuration provider is passed on this
        /// path.
        /// </summary>
        public Guid GetFdiDatasetId(ILayer layer)
        {
            var layerData = GetLayerData(layer);
            if (layerData == null)
            {
                // create a new data set object. - ensure that new guid is created.
                var dataSet = new FdiAnalyticsDataset(layer, null);

                // Retrieve the new layer data
                layerData = GetLayerData(layer);

                // A dataset built here with a null configuration provider stays cached, and a
                // later GetDataset call for the same layer returns it.
                AddDataSet(dataSet, layerData.FdiDatasetId);

            }

            return layerData.FdiDatasetId;
        }

        public IAnalyticsDataset GetDataset(Guid layerGuid, IConfigurationProvider configurationProvider)
        {
            // The layer guid is resolved through LayersManagerService before the layer-based
            // overload runs.
            return GetDataset(LayersManagerService.FindLayer(layerGuid), configurationProvider);
        }

        /// <summary>
        /// get a FDI analytics dataset object associated with an mAPS layer. If layer does not already
        /// reference a dataset, then create a new dataset
        /// </summary>
        /// <param name="layer"></param>
        /// <param name="configurationProvider"></param>
        /// <returns></returns>
        public IAnalyticsDataset GetDataset(ILayer layer, IConfigurationProvider configurationProvider)
        {
            // Retrieve the layer data for the given layer
            var layerData = GetLayerData(layer);
            // New-layer path: the freshly built dataset is cached under its new id and returned
            // directly, skipping the lookup below.
            if (layerData == null)
            {
                // create a new data set object. - ensure a UID gets allocated
                var dataSet = new FdiAnalyticsDataset(layer, configurationProvider);

                // Retrieve the new layer data
                layerData = GetLayerData(layer);

                // Store the new dataset under its id
                AddDataSet(dataSet, layerData.FdiDatasetId);

                return dataSet;
            }

            // Retrieving - see if it is already in the indexed list.
            if (!datasetById.ContainsKey(layerData.FdiDatasetId))
            {
                // create a dataset object from the layer
                var layerObject = new FdiAnalyticsDataset(layer, configurationProvider);
                // The layer already has an id, so a rebuilt dataset must report the same id. On a
                // mismatch this throws before anything is cached, so a dataset under the wrong id
                // is never returned.
                if (layerObject.Id != layerData.FdiDatasetId)
                    throw new Exception("mismatch of analytics data set id. Please fix to ensure saving of correct data.");

                // Store known analytics data to known associated layers
                datasetById[layerData.FdiDatasetId] = layerObject;
            }

            // Once cached, the same instance is returned on every call, and the
            // configurationProvider argument of later calls is not used.
            return datasetById[layerData.FdiDatasetId];
        }

        /// <summary>
        /// Adds a new entry or replaces an existing one for the same id, so the last dataset stored
        /// for an id wins.
        /// </summary>
        private void AddDataSet(IAnalyticsDataset dataSet, Guid fdiDatasetId)
        {
            if (!datasetById.ContainsKey(fdiDatasetId))
            {
                // Store known analytics data set to known associated layers
                datasetById.Add(fdiDatasetId, dataSet);
                return;
            }

            // update the indexed dataset - overwrite the existing key and value.
            datasetById[fdiDatasetId] = dataSet;
        }

        public IAnalyticsLayerData GetLayerData(ILayer layer)
        {
            return AnalyticsLayerDataService.GetLayerData(layer);
        }

        /// <summary>
        /// Runs only for tile layers, and only while the mineralogy license option is activated;
        /// for any other layer it does nothing.
        /// </summary>
        public void PerformPostProcessing(ILayer layer, IImageLayer imageLayer, string stitchedImageTargetFileName)
        {
            // Initialize mineralogy export if mineralogy is licensed
            if (layer is ITileLayer tileLayer && LicenseService.GetLicense(LicenseOptionName.Mineralogy).IsActivated)
            {
                // Create mineralogy export job and queue it
                var layerData = AnalyticsLayerDataService.GetLayerData(layer);
                // The project name comes from the layer's stored layer data, along with the
                // stitched image file name passed in.
                var job = new MineralogyExportJob(tileLayer, imageLayer, stitchedImageTargetFileName, layerData.MineralogyProjectName);

                // start the job
                ProcessingJobDirector.QueueJob(job);
                // The job is queued first and then moved to the front, so it is not left behind
                // jobs that were already waiting.
                ProcessingJobDirector.BringJobToFront(job);
            }
        }

        /// <summary>
        /// Delegates the check on the source image to FdiUtilities.
        /// </summary>
        public bool AreTiffTagsAvailable(string sourceImagePath)
        {
            return FdiUtilities.AreTiffTagsAvailable(sourceImagePath);
        }

        /// <summary>
        /// Copies TIFF tags from source to target through FdiUtilities and returns the utility's
        /// success flag unchanged.
        /// </summary>
        public bool CopyImageTiffTags(string sourceImagePath, string targetImagePath)
        {
            return FdiUtilities.CopyVeloxTiffTags(sourceImagePath, targetImagePath);
        }
    }
}
