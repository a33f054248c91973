// Stand-in for the Velox analytics library: not the real product.
using System;
using System.Collections.Generic;
using Maps.Analytics.Velox.Interface.Dataset;
using Maps.Analytics.Velox.Interface.HealthCheck;
using Maps.Analytics.Velox.Model.DatasetModel;

namespace Maps.Analytics.Velox.Interface
{
    /// <summary>The connection to Velox: its health and its datasets.</summary>
    public interface IVeloxManager : IDisposable
    {
        IHealthCheck HealthCheck { get; }

        bool HasDatasetParameters { get; }

        bool IsQueuingSupported { get; }

        bool IsDatasetCloningSupported { get; }

        IVeloxDataset CreateDataset();

        /// <summary>The dataset with this id, or null.</summary>
        IVeloxDataset GetDataset(Guid datasetId);

        IVeloxSetupResult SetupDataset(IVeloxDataset dataset);

        /// <summary>Acquires one tile; returns the ids of its image results.</summary>
        List<Guid> AcquireDataset(IVeloxDataset dataset, VeloxAcquisitionParameters acquisitionParameters);

        void StopDatasetAcquisition(IVeloxDataset dataset);
    }
}
