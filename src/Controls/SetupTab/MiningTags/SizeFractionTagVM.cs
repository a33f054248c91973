using Maps.Analytics.Plugin.Common;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.TileLayer.LayerData;

namespace Maps.Analytics.Plugin.Controls.SetupTab.MiningTags
{
    /// <summary>
    /// Maps the size fraction tag to the layer data's SizeFraction string, passing reads and
    /// accepted writes straight through. Validation and suggestions come from MiningTagViewModel.
    /// </summary>
    public class SizeFractionTagVM : MiningTagViewModel<string>
    {
        public SizeFractionTagVM(IAnalyticsLayerData currentAnalyticsLayerData) : base(MiningTag.SizeFraction, currentAnalyticsLayerData)
        {
        }

        protected override string Getter()
        {
            return CurrentAnalyticsLayerData.SizeFraction;
        }

        protected override void Setter(string newValue)
        {
            CurrentAnalyticsLayerData.SizeFraction = newValue;
        }
    }
}
