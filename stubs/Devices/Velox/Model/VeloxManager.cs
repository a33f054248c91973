// Stand-in for the Velox analytics library: not the real product.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Fdi.Interface.Dataset;
using Fdi.Interface.Exceptions;
using Maps.Analytics.Velox.Interface;
using Maps.Analytics.Velox.Interface.Dataset;
using Maps.Analytics.Velox.Interface.HealthCheck;
using Maps.Analytics.Velox.Model.DatasetModel;
using Maps.Analytics.Velox.Model.Exceptions;
using Maps.Stubs.Devices;

namespace Maps.Analytics.Velox.Model
{
    /// <summary>A connected Velox: its datasets are the shared stand-in datasets, their files under the workspace folder.</summary>
    public class VeloxManager : IVeloxManager
    {
        private readonly StandInFdi device = new StandInFdi(null, "Velox", false, false, false);
        private readonly string workspace;

        public VeloxManager()
            : this(Path.Combine(Path.GetTempPath(), "Velox"))
        {
        }

        public VeloxManager(string workspace)
        {
            this.workspace = workspace;
        }

        public IHealthCheck HealthCheck => device.Health;

        public bool HasDatasetParameters => device.HasDatasetParameters;

        public bool IsQueuingSupported => device.IsQueuingSupported;

        public bool IsDatasetCloningSupported => device.IsDatasetCloningSupported;

        public IVeloxDataset CreateDataset() => (StandInDataset)device.CreateDataset(workspace);

        public IVeloxDataset GetDataset(Guid datasetId) => (StandInDataset)device.GetDataset(datasetId, workspace);

        public IVeloxSetupResult SetupDataset(IVeloxDataset dataset) => ((StandInDataset)dataset).Setup();

        public List<Guid> AcquireDataset(IVeloxDataset dataset, VeloxAcquisitionParameters acquisitionParameters)
        {
            try
            {
                IDataset fdiDataset = (StandInDataset)dataset;
                return fdiDataset.Acquire(new StandInTile(acquisitionParameters.X, acquisitionParameters.Y, acquisitionParameters.Z)).ToList();
            }
            catch (FdiAcquisitionException ex)
            {
                throw new VeloxAcquisitionException(ex.Message, ex.Recommendation, ex);
            }
        }

        public void StopDatasetAcquisition(IVeloxDataset dataset) => ((StandInDataset)dataset).Stop();

        public void Dispose() => device.Dispose();
    }
}
