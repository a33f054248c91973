/*
 * Mirrors one watched dataset parameter's availability, validity and validity hint as bindable
 * properties, re-raising a property change whenever the parameter raises the matching event.
 * UpdateParameterWatched swaps the watched parameter: it unhooks the three handlers from the old
 * one, hooks them on the new one, then notifies all three properties. OnDispose unhooks and drops
 * the parameter. When no parameter is watched, the properties read false, false and an empty hint.
 */
using Maps.Analytics.Plugin.Services;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset.AnalyticsDatasetParameters;
using Maps.Plugins.Interfaces.Services.DialogFactoryService;
using Maps.Plugins.ViewModels;
using System;

namespace Maps.Analytics.Plugin.Controls.SetupTab.DatasetParameters
{
    public class DatasetParameterViewModelBase : ViewModelBase
    {
        private IAnalyticsDatasetParameter datasetParameter;

        /// <summary>
        /// Resolved from AnalyticsServices.Current on every access rather than cached.
        /// </summary>
        protected IDialogFactoryService DialogFactoryService => AnalyticsServices.Current.GetService<IDialogFactoryService>();

        /// <summary>
        /// The null fallbacks let bindings read defaults before the first UpdateParameterWatched
        /// call and after disposal.
        /// </summary>
        public bool IsAvailable => datasetParameter?.IsAvailable ?? false;
        public bool IsValid => datasetParameter?.IsValid ?? false;
        public string IsValidHint => datasetParameter?.IsValidHint ?? "";

        public void UpdateParameterWatched(IAnalyticsDatasetParameter parameter)
        {
            // Unhooking first stops a replaced parameter from still raising notifications here,
            // and from keeping this view model reachable through its event lists.
            if (datasetParameter != null)
            {
                datasetParameter.IsAvailableChanged -= IsAvailableChanged;
                datasetParameter.IsValidChanged -= IsValidChanged;
                datasetParameter.IsValidHintChanged -= IsValidHintChanged;
            }

            datasetParameter = parameter;

            // The new parameter must not be null, since its events are subscribed without a check.
            datasetParameter.IsAvailableChanged += IsAvailableChanged;
            datasetParameter.IsValidChanged += IsValidChanged;
            datasetParameter.IsValidHintChanged += IsValidHintChanged;

            // All three properties are notified because the new parameter's values may differ from
            // the old one's even though it raised no event.
            OnPropertyChanged(nameof(IsAvailable));
            OnPropertyChanged(nameof(IsValid));
            OnPropertyChanged(nameof(IsValidHint));
        }

        private void IsAvailableChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(IsAvailable));
        }

        private void IsValidChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(IsValid));
        }

        private void IsValidHintChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(IsValidHint));
        }

        protected override void OnDispose(bool disposing)
        {
            // Unhooking happens only on explicit disposal.
            if (disposing && datasetParameter != null)
            {
                datasetParameter.IsAvailableChanged -= IsAvailableChanged;
                datasetParameter.IsValidChanged -= IsValidChanged;
                datasetParameter.IsValidHintChanged -= IsValidHintChanged;
                datasetParameter = null;
            }

            base.OnDispose(disposing);
        }
    }
}
