/*
 * Maps the replicate tag to the layer data's Replicate string, reading and writing it directly.
 * Validation, error tracking and suggestions come from MiningTagViewModel.
 */
using Maps.Analytics.Plugin.Common;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.TileLayer.LayerData;

namespace Maps.Analytics.Plugin.Controls.SetupTab.MiningTags
{
    public class ReplicateTagVM : MiningTagViewModel<string>
    {
        public ReplicateTagVM(IAnalyticsLayerData currentAnalyticsLayerData) : base(MiningTag.Replicate, currentAnalyticsLayerData)
        {
        }

        protected override string Getter() => CurrentAnalyticsLayerData.Replicate;
        /// <summary>
        /// Called only after the base class has accepted the value.
        /// </summary>
        protected override void Setter(string newValue) => CurrentAnalyticsLayerData.Replicate = newValue;
    }
}
