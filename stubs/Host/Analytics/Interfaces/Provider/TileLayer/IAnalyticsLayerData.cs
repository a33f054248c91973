// Stand-in for the host application's analytics API: not the real product.
using System;
using System.Collections.Generic;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.VisibleLayerData;

namespace Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.TileLayer.LayerData
{
    /// <summary>
    /// The analytics data the host keeps with a tile layer: its dataset id, mining tags and
    /// display properties.
    /// </summary>
    public interface IAnalyticsLayerData
    {
        Guid FdiDatasetId { get; set; }

        bool IsAcquisitionEnabled { get; set; }

        string SegmentationSettingsName { get; set; }

        bool SkipEdgeParticles { get; set; }

        string RelativePathToBseChannelPyramid { get; set; }

        string MineralogyProjectName { get; set; }

        string SurveyName { get; set; }

        string SurveyDescription { get; set; }

        string SampleName { get; set; }

        string SampleDescription { get; set; }

        double SampleWeight { get; set; }

        string SizeFraction { get; set; }

        double? SizeFractionWeightPercent { get; set; }

        string Replicate { get; set; }

        /// <summary>The names of the mining tags whose value is not valid.</summary>
        IList<string> ValidationErrors { get; }

        /// <summary>True while <see cref="ValidationErrors"/> is empty.</summary>
        bool MiningTagsAreValid { get; }

        event EventHandler MiningTagsAreValidChanged;

        IAnalyticsVisibleLayerProperties AnalyticsVisibleLayerProperties { get; set; }
    }
}
