/*
 * Extends the analytics provider service with Velox connection control, availability and activity
 * flags, dataset creation and lookup by Guid, and direct access to the Velox manager.
 */
using Maps.Analytics.Velox.Interface;
using Maps.Analytics.Velox.Interface.Dataset;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider;
using System;

namespace Maps.Analytics.Plugin.Services.VeloxService
{
    public interface IVeloxService : IAnalyticsProviderService
    {
        bool IsVeloxAvailable { get; }
        bool IsActive { get; }
        void Connect();
        void Close();
        IVeloxDataset CreateDataset();
        IVeloxDataset GetDataset(Guid datasetId);
        IVeloxManager VeloxManager { get; }
    }
}
