/*
 * Maps the size fraction weight percentage between the layer data's nullable number and a
 * Percentage, where null on either side means no value. Suggestion lookup is overridden to strip
 * percent signs from the value's text.
 */
using System.Collections.ObjectModel;
using Fei.Types;
using Maps.Analytics.Plugin.Common;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.TileLayer.LayerData;

namespace Maps.Analytics.Plugin.Controls.SetupTab.MiningTags
{
    public class SizeFractionWeightPercentTagVM : MiningTagViewModel<Percentage>
    {
        public SizeFractionWeightPercentTagVM(IAnalyticsLayerData currentAnalyticsLayerData) : base(MiningTag.SizeFractionWeightPercentage, currentAnalyticsLayerData)
        {
        }

        protected override Percentage Getter()
        {
            if (CurrentAnalyticsLayerData.SizeFractionWeightPercent.HasValue)
            {
                // Built from the stored raw number, which Setter writes back from RawValue.
                return new Percentage(CurrentAnalyticsLayerData.SizeFractionWeightPercent.Value);
            }

            // An unset field reads as null, which the base class passes to the suggestion service
            // as no value.
            return null;
        }

        protected override void Setter(Percentage newValue)
        {
            // Setting null clears the stored number.
            CurrentAnalyticsLayerData.SizeFractionWeightPercent = newValue?.RawValue;
        }

        protected override void UpdateSuggestions()
        {
            // Percent signs at either end of the text are removed before lookup; for example, text
            // "12%" is looked up as "12".
            Suggestions = new ObservableCollection<string>(MiningTagSuggestionService.GetTagSuggestion(Tag, TagValue?.ToString().Trim('%')));
            OnPropertyChanged(nameof(Suggestions));
        }
    }
}
