/*
 * Binds the mineralogy project name tag to the layer data's MineralogyProjectName, passing reads
 * and accepted writes straight through. Validation, error tracking and suggestions come from
 * MiningTagViewModel.
 */
using Maps.Analytics.Plugin.Common;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.TileLayer.LayerData;

namespace Maps.Analytics.Plugin.Controls.SetupTab.MiningTags
{
    public class MineralogyProjectNameTagVM : MiningTagViewModel<string>
    {
        public MineralogyProjectNameTagVM(IAnalyticsLayerData currentAnalyticsLayerData) : base(MiningTag.MineralogyProjectName, currentAnalyticsLayerData)
        {
        }

        protected override string Getter()
        {
            return CurrentAnalyticsLayerData.MineralogyProjectName;
        }

        protected override void Setter(string newValue)
        {
            // Reached only after the base class has validated the value.
            CurrentAnalyticsLayerData.MineralogyProjectName = newValue;
        }
    }
}
