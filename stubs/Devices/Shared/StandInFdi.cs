// Stand-in shared by the device stand-ins (FDI devices, Velox): not the real product.
using System;
using System.Collections.Generic;
using System.IO;
using Fdi.Interface;
using Fdi.Interface.About;
using Fdi.Interface.ApplicationLogger;
using Fdi.Interface.Dataset;
using Fdi.Interface.HealthCheck;

namespace Maps.Stubs.Devices
{
    /// <summary>
    /// A connected analytics device: keeps its datasets in memory, each in a folder named after its id
    /// under the workspace folder given (the temp folder when none is given).
    /// </summary>
    public class StandInFdi : IFdi, IAbout
    {
        private readonly Dictionary<Guid, StandInDataset> datasets = new Dictionary<Guid, StandInDataset>();

        public StandInFdi(IApplicationLogger logger, string applicationName, bool hasDatasetParameters, bool isQueuingSupported, bool isDatasetCloningSupported)
        {
            Logger = logger;
            ApplicationName = applicationName;
            HasDatasetParameters = hasDatasetParameters;
            IsQueuingSupported = isQueuingSupported;
            IsDatasetCloningSupported = isDatasetCloningSupported;
            Health.Report(HealthStatus.Inactive, "Connected");
            Logger?.LogInfo(applicationName + " connected", applicationName);
        }

        public string ApplicationName { get; }

        public IAbout About => this;

        public StandInHealthCheck Health { get; } = new StandInHealthCheck();

        public IHealthCheck HealthCheck => Health;

        public bool HasDatasetParameters { get; }

        public bool IsQueuingSupported { get; }

        public bool IsDatasetCloningSupported { get; }

        protected IApplicationLogger Logger { get; }

        public IDataset CreateDataset(string workspace)
        {
            var id = Guid.NewGuid();
            var folder = Path.Combine(string.IsNullOrEmpty(workspace) ? Path.Combine(Path.GetTempPath(), ApplicationName) : workspace, id.ToString());
            var dataset = NewDataset(id, folder);
            datasets[id] = dataset;
            Logger?.LogInfo($"Created dataset {id} in {folder}", ApplicationName);
            return dataset;
        }

        public IDataset CreateDataset(Guid templateDatasetId, string workspace)
        {
            var dataset = CreateDataset(workspace);
            if (datasets.TryGetValue(templateDatasetId, out var template))
            {
                dataset.Parameters.CopyFrom(template.Parameters);
            }

            return dataset;
        }

        public IDataset GetDataset(Guid datasetId, string workspace) => datasets.TryGetValue(datasetId, out var dataset) ? dataset : null;

        public void Dispose()
        {
            datasets.Clear();
        }

        protected virtual StandInDataset NewDataset(Guid id, string folder) =>
            new StandInDataset(id, folder, HasDatasetParameters, Health, Logger, ApplicationName);
    }
}
