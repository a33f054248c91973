/*
 * Exposes the watched X-ray spacing parameter as a Length, while the parameter itself stores a
 * plain number in meters. StartWatching must run before XRaySpacing is read or written, because
 * both dereference the stored parameter.
 */
using Maps.Analytics.Plugin.Services;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset.AnalyticsDatasetParameters;
using Fei.Applications.Perseus.Base.Types;
using Maps.Common.Services;

namespace Maps.Analytics.Plugin.Controls.SetupTab.DatasetParameters.XRaySpacing
{
    public class XRaySpacingParameterViewModel : DatasetParameterViewModelBase
    {
        private IAnalyticsXRaySpacing xRaySpacing;

        public Length XRaySpacing
        {
            get => GetXRaySpacing();
            set
            {
                SetXRaySpacing(value);
                OnPropertyChanged(nameof(XRaySpacing));
            }
        }

        public void StartWatching(IAnalyticsXRaySpacing xRaySpacing)
        {
            this.xRaySpacing = xRaySpacing;
            // Registers with the base class so availability and validity follow this same
            // parameter.
            UpdateParameterWatched(xRaySpacing);
            OnPropertyChanged(nameof(XRaySpacing));
        }

        private void SetXRaySpacing(Length newXRaySpacing)
        {
            // Whatever unit the Length carries, the stored number is in meters; for example, 2 mm
            // is stored as 0.002.
            xRaySpacing.Value = newXRaySpacing.GetValue(LinearUnit.Meters);
        }

        private Length GetXRaySpacing()
        {
            // Read back as meters, so the bound control gets the same length in whatever unit it
            // chooses to display.
            return new Length(xRaySpacing.Value, LinearUnit.Meters);
        }
    }
}
