/*
 * Exposes the watched dataset's dwell time as a bindable Dwell value. The underlying parameter
 * holds a plain number in seconds, so the getter and setter convert through TimeUnit.Seconds.
 * StartWatching must run before the property is read or set, because dwellTime is null until then.
 */
using Fei.Types;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset.AnalyticsDatasetParameters;

namespace Maps.Analytics.Plugin.Controls.SetupTab.DatasetParameters.DwellParameter
{
    public class DwellParameterViewModel : DatasetParameterViewModelBase
    {
        private IAnalyticsDwellTime dwellTime;

        /// <summary>
        /// Edx dwell time
        /// </summary>
        public Dwell EdsDwellTime
        {
            get => GetEdsDwellTime();
            set
            {
                SetEdsDwellTime(value);
                OnPropertyChanged(nameof(EdsDwellTime));
            }
        }

        public void StartWatching(IAnalyticsDwellTime dwellTime)
        {
            this.dwellTime = dwellTime;
            UpdateParameterWatched(dwellTime);
            // Notifies bindings so views re-read the value from the newly watched parameter
            // instead of keeping the previous one's.
            OnPropertyChanged(nameof(EdsDwellTime));
        }

        private void SetEdsDwellTime(Dwell newDwell)
        {
            // Whatever unit the incoming Dwell carries, only its value in seconds is stored.
            dwellTime.Value = newDwell.GetValue(TimeUnit.Seconds);
        }

        private Dwell GetEdsDwellTime()
        {
            return new Dwell(dwellTime.Value, TimeUnit.Seconds);
        }
    }
}
