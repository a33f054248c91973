// Stand-in for the host application's analytics API: not the real product.
using System;
using System.Collections.Generic;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset.AnalyticsDatasetParameters;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.TileLayer.LayerData;

namespace Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset
{
    /// <summary>
    /// The analytics dataset of one layer: its parameters, setup, acquisition and channels.
    /// </summary>
    public interface IAnalyticsDataset
    {
        Guid Id { get; }

        IAnalyticsDatasetParameters DatasetParameters { get; }

        string NanominProcessingRecipe { get; }

        bool IsAcquisitionEnabled { get; set; }

        string SegmentationSettingsName { get; set; }

        event Action SegmentationSettingsNameChanged;

        bool CanSetup { get; }

        IAnalyticsSetupResult Setup();

        void Reset();

        bool CanAcquire { get; }

        event EventHandler CanAcquireChanged;

        TimeSpan EstimatedTime { get; }

        List<IChannel> Channels { get; }

        List<IAnalyticsChannelGroup> ChannelGroups { get; }

        void Copy(IAnalyticsDataset analyticsDataset);
    }
}
