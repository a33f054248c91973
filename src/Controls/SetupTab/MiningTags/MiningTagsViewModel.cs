/*
 * Holds one view model per mining tag for the current layer data. StartWatching replaces all seven
 * with new instances bound to the given layer data, raising a property change after each so bound
 * views switch to the new instance. Before the first call, every one of these properties is null.
 * Each construction also builds a tag validation and queries the suggestion service, since each
 * tag view model does so in its constructor.
 */
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.TileLayer.LayerData;
using Maps.Plugins.ViewModels;

namespace Maps.Analytics.Plugin.Controls.SetupTab.MiningTags
{
    public class MiningTagsViewModel : ViewModelBase
    {
        public MineralogyProjectNameTagVM MineralogyProjectNameTagVM { get; private set; }
        public SurveyNameTagVM SurveyNameTagVM { get; private set; }
        public SampleNameTagVM SampleNameTagVM { get; private set; }
        public SampleWeightTagVM SampleWeightTagVM { get; private set; }
        public SizeFractionTagVM SizeFractionTagVM { get; private set; }
        public SizeFractionWeightPercentTagVM SizeFractionWeightPercentTagVM { get; private set; }
        public ReplicateTagVM ReplicateTagVM { get; private set; }

        /// <summary>
        /// The previous instances are dropped rather than updated, so state such as their
        /// suggestion lists is rebuilt from the new layer data.
        /// </summary>
        public void StartWatching(IAnalyticsLayerData currentAnalyticsLayerData)
        {
            MineralogyProjectNameTagVM = new MineralogyProjectNameTagVM(currentAnalyticsLayerData);
            OnPropertyChanged(nameof(MineralogyProjectNameTagVM));
            SurveyNameTagVM = new SurveyNameTagVM(currentAnalyticsLayerData);
            OnPropertyChanged(nameof(SurveyNameTagVM));
            SampleNameTagVM = new SampleNameTagVM(currentAnalyticsLayerData);
            OnPropertyChanged(nameof(SampleNameTagVM));
            SampleWeightTagVM = new SampleWeightTagVM(currentAnalyticsLayerData);
            OnPropertyChanged(nameof(SampleWeightTagVM));
            SizeFractionTagVM = new SizeFractionTagVM(currentAnalyticsLayerData);
            OnPropertyChanged(nameof(SizeFractionTagVM));
            SizeFractionWeightPercentTagVM = new SizeFractionWeightPercentTagVM(currentAnalyticsLayerData);
            OnPropertyChanged(nameof(SizeFractionWeightPercentTagVM));
            ReplicateTagVM = new ReplicateTagVM(currentAnalyticsLayerData);
            OnPropertyChanged(nameof(ReplicateTagVM));
        }
    }
}
