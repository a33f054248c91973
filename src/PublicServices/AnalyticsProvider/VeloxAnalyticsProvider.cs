/*
 * Exposes the Velox analytics service through the provider interface: availability flags, health
 * status, templates, per-layer datasets and TIFF tag helpers. Every collaborating service is
 * resolved from AnalyticsServices on each access rather than held in a field. The constructor
 * subscribes to the service's status and provider events and to configuration changes, and
 * re-raises each one as this provider's own event. Datasets are cached by the FDI dataset id
 * stored in each layer's analytics layer data. This lets lookups by layer id and by layer object
 * share one instance per id.
 */
using System;
using Maps.Analytics.Plugin.Services;
using Maps.Analytics.Plugin.Services.AnalyticsLayerDataService;
using Maps.Analytics.Plugin.Services.ConfigurationService;
using Maps.Analytics.Plugin.Services.TemplateService;
using Maps.Analytics.Plugin.Services.VeloxService;
using Maps.Common.PerseusBase;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.TileLayer.LayerData;
using Maps.Licensing.Interfaces;
using Maps.Analytics.Velox;
using Maps.Plugins.Interfaces.Services.AnalyticsService;
using Maps.Analytics.Plugin.PublicServices.AnalyticsProvider.Dataset;
using System.Collections.Generic;
using Maps.Common.Services;

namespace Maps.Analytics.Plugin.PublicServices.AnalyticsProvider
{
    /// <summary>
    /// implementation of the analytics provider interface wrapping the velox analytics service.
    /// </summary>
    public class VeloxAnalyticsProvider : IVeloxAnalyticsProvider
    {
        /// <summary>
        /// Each service property calls AnalyticsServices.Get on every access instead of caching, so
        /// it returns whatever instance is registered at that moment. For VeloxService, a provider
        /// change can therefore yield a different object between two reads.
        /// </summary>
        private IAnalyticsPlugin AnalyticsPlugin
        {
            get { return AnalyticsServices.Get<IAnalyticsPlugin>(); }
        }

        private IAnalyticsLayerDataService AnalyticsLayerDataService
        {
            get { return AnalyticsServices.Get<IAnalyticsLayerDataService>(); }
        }

        private ITemplateService TemplateService
        {
            get { return AnalyticsServices.Get<ITemplateService>(); }
        }
        
        private ILayersManagerService LayersManagerService
        {
            get { return AnalyticsServices.Get<ILayersManagerService>(); }
        }

        private IConfigurationService ConfigurationService
        {
            get { return AnalyticsServices.Get<IConfigurationService>(); }
        }

        private IProcessingJobDirector ProcessingJobDirector
        {
            get { return AnalyticsServices.Get<IProcessingJobDirector>(); }
        }

        private ILicenseService LicenseService
        {
            get { return AnalyticsServices.Get<ILicenseService>(); }
        }

        private IVeloxService VeloxService
        {
            get { return AnalyticsServices.Get<IVeloxService>(); }
        }

        public bool IsTemplatesAvailable => VeloxService.IsDatasetCloningSupported;

        public bool IsAvailable => VeloxService.IsActive;

        /// <summary>
        /// Needs both an active service and dataset parameters; IsAvailable is checked first, so
        /// HasDatasetParameters is not read while the service is inactive.
        /// </summary>
        public bool IntegratedAcquistionSupported => IsAvailable && VeloxService.HasDatasetParameters;

        public IAnalyticsProviderService ProviderService => VeloxService;

        public string SelectedAspectRatio
        {
            get
            {
                // A missing aspect ratio is filled with the default "8:7" and written back into
                // the configuration, so the first read has a side effect and later reads return
                // the stored value.
                if (ConfigurationService.Configuration.AspectRatio == null)
                {
                    ConfigurationService.Configuration.AspectRatio = "8:7";
                }
                return ConfigurationService.Configuration.AspectRatio;   
            }
        }

        public event EventHandler SelectedAspectRatioChanged;
        public event EventHandler ProviderChanged;
        public event EventHandler StatusChanged;

        /// <summary>
        /// Gets a value indicating whether the acquisition is licensed.
        /// </summary>
        public bool IsAcquisitionLicensed => this.AnalyticsPlugin.IsLicensed;
        /// <summary>
        /// Keyed by the FdiDatasetId held in each layer's analytics layer data, not by the layer's
        /// own id.
        /// </summary>
        private readonly Dictionary<Guid, IAnalyticsDataset> datasetById = new Dictionary<Guid, IAnalyticsDataset>();

        /// <summary>
        /// Wires the Velox connected-status and provider events and configuration changes to the
        /// handlers below, which re-raise them as StatusChanged, ProviderChanged and
        /// SelectedAspectRatioChanged.
        /// </summary>
        public VeloxAnalyticsProvider()
        {
            if (VeloxService != null)
            {
                VeloxService.ConnectedStatusChanged += VeloxService_StatusChanged;
            }
            VeloxService.ProviderChanged += VeloxService_ProviderChanged;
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

        private void VeloxService_StatusChanged(object sender, EventArgs e)
        {
            StatusChanged?.Invoke(this, EventArgs.Empty);
        }

        private void VeloxService_ProviderChanged(object sender, EventArgs e)
        {
            // Listen to Velox service events
            if (VeloxService != null)
            {
                // Removing before adding keeps a single subscription on the instance VeloxService
                // now returns. If it is the same object, the handler is not doubled; if it is new,
                // the removal does nothing.
                VeloxService.ConnectedStatusChanged -= VeloxService_StatusChanged;
                VeloxService.ConnectedStatusChanged += VeloxService_StatusChanged;
            }

            // raise any events of our own
            ProviderChanged?.Invoke(this, EventArgs.Empty);
        }

        private void Configuration_Changed(object sender, EventArgs e)
        {
            // Any configuration change is reported as an aspect ratio change, without checking
            // which setting changed.
            SelectedAspectRatioChanged?.Invoke(this, EventArgs.Empty);
        }

        public AnalyticsHealthStatus GetHealthStatus()
        {
            // An unavailable service always reports Disabled, whatever its connected status.
            if (IsAvailable)
            {
                return TranslateHealthStatus(VeloxService.ConnectedStatus);
            }
            return AnalyticsHealthStatus.Disabled;
        }

        private AnalyticsHealthStatus TranslateHealthStatus(ConnectedStatus veloxStatus)
        {
            // Maps the three Velox states one-to-one. Any other value throws
            // NotImplementedException naming the value, and GetHealthStatus passes that exception
            // on to its caller.
            switch (veloxStatus)
            {
                case ConnectedStatus.Connected:
                    return AnalyticsHealthStatus.Connected;
                case ConnectedStatus.Connecting:
                    return AnalyticsHealthStatus.Connecting;
                case ConnectedStatus.Disconnected:
                    return AnalyticsHealthStatus.Disconnected;
                default:
                    throw new NotImplementedException(string.Format("missing implementation for translating provider status: {0}", veloxStatus));
            }
        }

        public IAnalyticsTemplate CreateTemplate(Guid mapsTemplateId, IAnalyticsDataset analyticsDataset)
        {
            return TemplateService.CreateTemplate(mapsTemplateId, analyticsDataset);
        }

        public void SaveTemplate(Guid mapsTemplateId, IAnalyticsDataset analyticsDataset)
        {
            TemplateService.SaveTemplate(mapsTemplateId, analyticsDataset);
        }

        /// <summary>
        ///     takes the layer and returns the fdi guid.
        /// </summary>
        /// <param name="layer"></param>
        public Guid GetFdiDatasetId(ILayer layer)
        {
            // With no layer data yet, a dataset is built without a configuration provider and the
            // layer data is read again. The FdiDatasetId from that second read is both the cache
            // key and the return value.
            IAnalyticsLayerData analyticsLayerData = GetLayerData(layer);
            if (analyticsLayerData == null)
            {
                // if all else fails then create a new guid for it
                VeloxAnalyticsDataset dataSet = new VeloxAnalyticsDataset(layer, null);
                analyticsLayerData = GetLayerData(layer);
                this.AddDataSet(dataSet, analyticsLayerData.FdiDatasetId);
            }
            return analyticsLayerData.FdiDatasetId;
        }

        /// <summary>
        /// Gets the Dataset associated with the layer
        /// </summary>
        /// <param name="layerGuid">Id of IAnalyticsTileLayer</param>
        /// <param name="configurationProvider">IConfigurationProvider, used when there is not a pre-created IAnalyticsDataset</param>
        /// <returns>IAnalyticsDataset</returns>
        public IAnalyticsDataset GetDataset(Guid layerGuid, IConfigurationProvider configurationProvider)
        {
            // Resolves the layer from its id and defers to the ILayer overload, so both overloads
            // share one cache.
            ILayer layer = LayersManagerService.FindLayer(layerGuid);
            return GetDataset(layer, configurationProvider);
        }

        public IAnalyticsDataset GetDataset(ILayer layer, IConfigurationProvider configurationProvider)
        {
            // There are three cases. With no layer data, it builds a dataset and caches it under
            // the id from the re-read layer data. With layer data but nothing cached, it builds
            // one and checks its Id. Otherwise it returns the stored instance, so repeated calls
            // for one layer give the same object.
            IAnalyticsLayerData analyticsLayerData = GetLayerData(layer);
            if (analyticsLayerData == null)
            {
                VeloxAnalyticsDataset dataSet = new VeloxAnalyticsDataset(layer, configurationProvider);
                analyticsLayerData = GetLayerData(layer);
                this.AddDataSet(dataSet, analyticsLayerData.FdiDatasetId);
                return dataSet;
            }
            else
            {
                if (!datasetById.ContainsKey(analyticsLayerData.FdiDatasetId))
                {
                    VeloxAnalyticsDataset dataSet = new VeloxAnalyticsDataset(layer, configurationProvider);
                    // sanity check.
                    if (dataSet.Id != analyticsLayerData.FdiDatasetId)
                    {
                        // Throws before caching, so a dataset whose Id differs from the layer's
                        // FdiDatasetId is never stored under that id.
                        throw new Exception("mismatch of analytics data set id. Please fix to ensure saving of correct data.");
                    }
                    this.datasetById[analyticsLayerData.FdiDatasetId] = dataSet;
                }
                return this.datasetById[analyticsLayerData.FdiDatasetId];
            }
        }

        private void AddDataSet(IAnalyticsDataset dataSet, Guid fdiDatasetId)
        {
            // Adds or overwrites, so a later dataset for the same id replaces the earlier one
            // instead of throwing on a duplicate key.
            if (!datasetById.ContainsKey(fdiDatasetId))
            {
                this.datasetById.Add(fdiDatasetId, dataSet);
            }
            else
            {
                this.datasetById[fdiDatasetId] = dataSet;
            }
        }

        /// <summary>
        /// A null result means no layer data is stored for the layer yet, which the dataset methods
        /// above treat as the signal to build a new dataset.
        /// </summary>
        public IAnalyticsLayerData GetLayerData(ILayer layer)
        {
            return AnalyticsLayerDataService.GetLayerData(layer);
        }

        public void PerformPostProcessing(ILayer layer, IImageLayer imageLayer, string stitchedImageTargetFileName)
        {
        }

        public bool AreTiffTagsAvailable(string sourceImagePath)
        {
            return TiffUtilities.AreTiffTagsAvailable(sourceImagePath);
        }

        public bool CopyImageTiffTags(string sourceImagePath, string targetImagePath)
        {
            return TiffUtilities.CopyVeloxTiffTags(sourceImagePath, targetImagePath);
        }
    }
}
