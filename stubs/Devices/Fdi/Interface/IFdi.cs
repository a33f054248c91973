// Stand-in for the analytics device interface (FDI): not the real product.
using System;
using Fdi.Interface.About;
using Fdi.Interface.Dataset;
using Fdi.Interface.HealthCheck;

namespace Fdi.Interface
{
    /// <summary>An analytics device: its datasets live in memory, their files under the workspace folder given.</summary>
    public interface IFdi : IDisposable
    {
        IAbout About { get; }

        IHealthCheck HealthCheck { get; }

        bool HasDatasetParameters { get; }

        bool IsQueuingSupported { get; }

        bool IsDatasetCloningSupported { get; }

        IDataset CreateDataset(string workspace);

        /// <summary>Creates a new dataset whose parameters are copied from the dataset with the given id.</summary>
        IDataset CreateDataset(Guid templateDatasetId, string workspace);

        /// <summary>The dataset with this id, or null.</summary>
        IDataset GetDataset(Guid datasetId, string workspace);
    }
}
