/*
 * Exposes the watched dataset's grain size as a bindable Length. The parameter stores a plain
 * number in meters, so reads wrap it in LinearUnit.Meters and writes convert back to meters.
 * StartWatching must be called first, since grainSize is null until then.
 */
using Fei.Applications.Perseus.Base.Types;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset.AnalyticsDatasetParameters;

namespace Maps.Analytics.Plugin.Controls.SetupTab.DatasetParameters.GrainSize
{
    public class DatasetParameterGrainSizeViewModel : DatasetParameterViewModelBase
    {
        private IAnalyticsGrainSize grainSize;

        /// <summary>
        /// Grain size
        /// </summary>
        public Length GrainSize
        {
            get => GetGrainSize();
            set
            {
                SetGrainSize(value);
                OnPropertyChanged(nameof(GrainSize));
            }
        }

        public void StartWatching(IAnalyticsGrainSize grainSize)
        {
            this.grainSize = grainSize;
            base.UpdateParameterWatched(grainSize);
            // Lets views re-read the grain size from the newly watched parameter.
            OnPropertyChanged(nameof(GrainSize));
        }

        private void SetGrainSize(Length newGrainSize)
        {
            // A Length given in any unit is reduced to its value in meters before it is stored.
            grainSize.Value = newGrainSize.GetValue(LinearUnit.Meters);
        }

        private Length GetGrainSize()
        {
            return new Length(grainSize.Value, LinearUnit.Meters);
        }
    }
}
