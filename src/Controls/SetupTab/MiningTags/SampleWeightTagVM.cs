using System.Globalization;
using Maps.Analytics.Plugin.Common;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.TileLayer.LayerData;

namespace Maps.Analytics.Plugin.Controls.SetupTab.MiningTags
{
    public class SampleWeightTagVM : MiningTagViewModel<string>
    {
        public SampleWeightTagVM(IAnalyticsLayerData currentAnalyticsLayerData) : base(MiningTag.SampleWeight, currentAnalyticsLayerData)
        {
        }

        protected override string Getter()
        {
            // Formatted with the invariant culture, so 2.5 shows as "2.5" whatever the user's
            // locale.
            return CurrentAnalyticsLayerData.SampleWeight.ToString(CultureInfo.InvariantCulture);
        }

        protected override void Setter(string newValue)
        {
            // Parsed with the invariant culture the getter formats with, so a value shown as
            // "2.5" is read back as 2.5 whatever the user's locale.
            CurrentAnalyticsLayerData.SampleWeight = double.Parse(newValue, CultureInfo.InvariantCulture);
        }
    }
}
