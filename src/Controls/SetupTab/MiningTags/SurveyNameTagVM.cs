/*
 * Maps the survey name tag to the layer data's SurveyName string. The tag passed to the base is
 * MiningTag.Survey, so validation errors for this field are recorded under that enum name.
 */
using Maps.Analytics.Plugin.Common;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.TileLayer.LayerData;

namespace Maps.Analytics.Plugin.Controls.SetupTab.MiningTags
{
    public class SurveyNameTagVM : MiningTagViewModel<string>
    {
        public SurveyNameTagVM(IAnalyticsLayerData currentAnalyticsLayerData) : base(MiningTag.Survey, currentAnalyticsLayerData)
        {
        }

        protected override string Getter()
        {
            return CurrentAnalyticsLayerData.SurveyName;
        }

        protected override void Setter(string newValue)
        {
            CurrentAnalyticsLayerData.SurveyName = newValue;
        }
    }
}
