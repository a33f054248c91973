/*
 * Maps the sample name tag to the layer data's SampleName string. The tag passed to the base is
 * MiningTag.Sample, so validation errors for this field are recorded under that enum name.
 */
using Maps.Analytics.Plugin.Common;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.TileLayer.LayerData;

namespace Maps.Analytics.Plugin.Controls.SetupTab.MiningTags
{
    public class SampleNameTagVM : MiningTagViewModel<string>
    {
        public SampleNameTagVM(IAnalyticsLayerData currentAnalyticsLayerData) : base(MiningTag.Sample, currentAnalyticsLayerData)
        {
        }

        protected override string Getter()
        {
            return CurrentAnalyticsLayerData.SampleName;
        }

        protected override void Setter(string newValue)
        {
            CurrentAnalyticsLayerData.SampleName = newValue;
        }
    }
}
