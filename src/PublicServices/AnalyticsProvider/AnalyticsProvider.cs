/*
 * Serves as the analytics entry point for the host: template calls pass straight to a template
 * service, datasets are built per layer and cached by their back-end dataset id, and back-end
 * health is translated into the host's status values. Every service is fetched from
 * AnalyticsServices on each access, so the constructor needs the back-end and configuration
 * services to be resolvable when it runs. The constructor and FdiService_FdiChanged keep the Fdi
 * property and its health-check subscription in step with the service's current back end.
 * Back-end, configuration and health-check changes are re-raised as this class's FdiChanged,
 * SelectedAspectRatioChanged and StatusChanged events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Maps.Analytics.Plugin.Services;
using Maps.Analytics.Plugin.Services.AnalyticsLayerDataService;
using Maps.Analytics.Plugin.Services.ConfigurationService;
using Maps.Analytics.Plugin.Services.FdiService;
using Maps.Analytics.Plugin.Services.TemplateService;
using Maps.Analytics.Plugin.PublicServices.AnalyticsProvider.Dataset;
using Maps.Common.PerseusBase;
using Maps.Licensing.Interfaces;
using Maps.Analytics.Plugin.Jobs;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.TileLayer.LayerData;
using Fdi.Interface;
using Fdi.Interface.HealthCheck;
using Fdi.Utils;

namespace Maps.Analytics.Plugin.PublicServices.AnalyticsProvider
{
    public class AnalyticsProvider : IAnalyticsProvider
    {
        /// <summary>
        /// Each of these properties asks the locator again on every read, so no service is held
        /// here and a service replaced in the locator is used from the next access on.
        /// </summary>
        private IAnalyticsPlugin AnalyticsPlugin => AnalyticsServices.Get<IAnalyticsPlugin>();
        private IAnalyticsLayerDataService AnalyticsLayerDataService => AnalyticsServices.Get<IAnalyticsLayerDataService>();
        private IFdiService FdiService => AnalyticsServices.Get<IFdiService>();
        private ITemplateService TemplateService => AnalyticsServices.Get<ITemplateService>();
        private ILayersManagerService LayersManagerService => AnalyticsServices.Get<ILayersManagerService>();
        private IConfigurationService ConfigurationService=> AnalyticsServices.Get<IConfigurationService>();
        private IJobDirector JobDirector => AnalyticsServices.Get<IJobDirector>();
        public IAnalyticsTemplate CreateTemplate(Guid mapsTemplateId, IAnalyticsDataset analyticsDataset)
        {
            return TemplateService.CreateTemplate(mapsTemplateId, analyticsDataset);
        }

        public void SaveTemplate(Guid mapsTemplateId, IAnalyticsDataset analyticsDataset)
        {
            TemplateService.SaveTemplate(mapsTemplateId, analyticsDataset);
        }

        public IAnalyticsTemplate GetTemplate(Guid mapsTemplateId)
        {
            return TemplateService.GetTemplate(mapsTemplateId);
        }

        public bool HasTemplate(Guid mapsTemplateId)
        {
            return TemplateService.HasTemplate(mapsTemplateId);
        }

        public bool IsTemplatesAvailable => FdiService.Fdi.IsDatasetCloningSupported;

        /// <summary>
        /// Holds the back end whose health check this instance is subscribed to; it is set only in
        /// the constructor and when the service reports a new back end.
        /// </summary>
        public IFdi Fdi { get; private set; }

        /// <summary>
        /// Cache keyed by the back-end dataset id read from each layer's layer data, not by the
        /// layer's own id; it lets GetDataset hand back the same instance for a layer on later
        /// calls.
        /// </summary>
        private readonly Dictionary<Guid, IAnalyticsDataset> datasetById = new Dictionary<Guid, IAnalyticsDataset>();

        public AnalyticsProvider()
        {
            Fdi = FdiService.Fdi;
            // With no back end yet, only the service-level change event is hooked; the health
            // check is picked up later in FdiService_FdiChanged.
            if (Fdi != null)
                FdiService.Fdi.HealthCheck.StatusChanged += HealthCheck_StatusChanged;
            FdiService.FdiChanged += FdiService_FdiChanged;
            ConfigurationService.Configuration.Changed += Configuration_Changed;
        }

        private void Configuration_Changed(object sender, EventArgs e)
        {
            SelectedAspectRatioChanged?.Invoke(this, EventArgs.Empty);
        }

        private void FdiService_FdiChanged(object sender, EventArgs e)
        {
            // The back end hooked so far stops reporting its status here.
            if (Fdi != null)
                Fdi.HealthCheck.StatusChanged -= HealthCheck_StatusChanged;
            Fdi = FdiService.Fdi;

            if (Fdi != null)
            {
                // Removing before adding keeps a single subscription even if this handler is
                // already attached to the same health check.
                FdiService.Fdi.HealthCheck.StatusChanged -= HealthCheck_StatusChanged;
                FdiService.Fdi.HealthCheck.StatusChanged += HealthCheck_StatusChanged;
            }

            // Raised only after Fdi is updated, so listeners that read Fdi or HasFdi see the new
            // back end.
            FdiChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool HasFdi => (FdiService.Fdi != null);
        public string SelectedAspectRatio
        {
            get
            {
                // Reading the ratio writes the 8:7 default into the configuration when none is
                // set, so later reads, including direct reads of the configuration, see the stored
                // value.
                if (this.ConfigurationService.Configuration.AspectRatio == null)
                    this.ConfigurationService.Configuration.AspectRatio = "8:7";
                return this.ConfigurationService.Configuration.AspectRatio;
            }
        }

        public event EventHandler SelectedAspectRatioChanged;
        public event EventHandler FdiChanged;
        public event EventHandler StatusChanged;

        private void HealthCheck_StatusChanged(object sender, EventArgs e)
        {
            StatusChanged?.Invoke(this, EventArgs.Empty);
        }

        public Guid GetFdiDatasetId(ILayer layer)
        {
            var layerData = GetLayerData(layer);
            if (layerData == null)
            {
                // With no layer data yet, a dataset is built without a configuration provider and
                // the layer data is read again; the id comes from that second read, so building
                // the dataset must leave layer data for the layer behind, and the dataset is
                // cached under that id, replacing any entry.
                var dataSet =  new AnalyticsDataset(layer, null);
                layerData = GetLayerData(layer);
                AddDataSet(dataSet, layerData.FdiDatasetId);
            }
            return layerData.FdiDatasetId;
        }

        public bool IsAcquisitionLicensed => AnalyticsPlugin.IsLicensed;
        public bool IntegratedAcquistionSupported => (HasFdi && FdiService.Fdi.HasDatasetParameters);

        public IAnalyticsDataset GetDataset(Guid layerGuid, IConfigurationProvider configurationProvider)
        {
            return GetDataset(LayersManagerService.FindLayer(layerGuid), configurationProvider);
        }

        public IAnalyticsDataset GetDataset(ILayer layer, IConfigurationProvider configurationProvider)
        {
            var layerData = GetLayerData(layer);
            // First request for a layer with no layer data: the dataset is built with the given
            // provider, cached under the id from the re-read layer data and returned directly.
            if (layerData == null)
            {
                var dataSet = new AnalyticsDataset(layer, configurationProvider);
                layerData = GetLayerData(layer);
                AddDataSet(dataSet, layerData.FdiDatasetId);
                return dataSet;
            }

            // Layer data exists but nothing is cached for its id: a fresh dataset is built, and
            // its own Id must equal the stored id before it is cached.
            if (!datasetById.ContainsKey(layerData.FdiDatasetId))
            {
                var dataSet = new AnalyticsDataset(layer, configurationProvider);

                if (dataSet.Id != layerData.FdiDatasetId)
                {
                    throw new Exception("mismatch of analytics data set id. Please fix to ensure saving of correct data.");
                }

                datasetById[layerData.FdiDatasetId] = dataSet;
            }

            // Once cached, the same instance is returned and the configurationProvider passed on
            // later calls is not used.
            return datasetById[layerData.FdiDatasetId];
        }

        /// <summary>
        /// Inserts or overwrites, so a dataset built again for an id replaces the one stored
        /// before.
        /// </summary>
        private void AddDataSet(IAnalyticsDataset dataSet, Guid fdiDatasetId)
        {
            if (!datasetById.ContainsKey(fdiDatasetId))
                datasetById.Add(fdiDatasetId, dataSet);
            else datasetById[fdiDatasetId] = dataSet;
        }

        public AnalyticsHealthStatus GetHealthStatus()
        {
            // HasFdi checks the service's current back end while the status is read from the
            // cached Fdi; the two match once FdiService_FdiChanged has run.
            if (HasFdi)
            {
                return TranslateHealthStatus(Fdi.HealthCheck.Status);
            }
            return AnalyticsHealthStatus.Stub;
        }

        private AnalyticsHealthStatus TranslateHealthStatus (HealthStatus fdiStatus)
        {
            switch (fdiStatus)
            {
                case HealthStatus.Ready:
                    return AnalyticsHealthStatus.Ready;
                case HealthStatus.Busy:
                    return AnalyticsHealthStatus.Busy;
                case HealthStatus.NotAvailable:
                    return AnalyticsHealthStatus.NotAvailable;
                default:
                    // Any other HealthStatus value throws here instead of falling back to a
                    // default, so each new status needs its own case.
                    throw new NotImplementedException($"missing implementation for translating fdi status: {fdiStatus}");
            }
        }

        public IAnalyticsLayerData GetLayerData(ILayer layer)
        {
            return AnalyticsLayerDataService.GetLayerData(layer);
        }

        private ILicenseService LicenseService => AnalyticsServices.Get<ILicenseService>();

        public void PerformPostProcessing(ILayer layer, IImageLayer imageLayer, string stitchedImageTargetFileName)
        {
            var tileLayer = layer as ITileLayer;
            // Only tile layers with the NanoMineralize license option activated get a mineralogy
            // export; for any other layer or license state the call does nothing.
            if (tileLayer != null && LicenseService.GetLicense(LicenseOptionName.NanoMineralize).IsActivated)
            {
                var analyticsLayerData = AnalyticsLayerDataService.GetLayerData(layer);
                // The mineralogy project name comes from the layer's analytics layer data.
                MineralogyExportJob job = new MineralogyExportJob(tileLayer, imageLayer, stitchedImageTargetFileName, analyticsLayerData.MineralogyProjectName);

                JobDirector.QueueJob(job);
                // The job is queued first and then the director is asked to bring it to the front,
                // so it is not left waiting behind jobs queued earlier.
                JobDirector.BringJobToFront(job);
            }
        }

        /// <summary>
        /// Both TIFF helpers hand the paths straight to FdiUtilities and return its result
        /// unchanged.
        /// </summary>
        public bool AreTiffTagsAvailable(string sourceImagePath)
        {
            return FdiUtilities.AreTiffTagsAvailable(sourceImagePath);
        }

        public bool CopyImageTiffTags(string sourceImagePath, string targetImagePath)
        {
            return FdiUtilities.CopyVeloxTiffTags(sourceImagePath, targetImagePath);
        }
    }
}
