/*
 * Exposes an acquisition-mode setting and an edge-particle setting to a view by wrapping two
 * objects passed in through StartWatching, which must run before any property is read. Reads and
 * writes of the mode go straight to the wrapped mode object. Each write raises change
 * notifications and AcquisitionModeChanged, so listeners and the centroid-dependent view state
 * refresh. The list of selectable modes is copied from the mode object on each StartWatching call.
 */
using Maps.Plugins.Services.AnalyticsService;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Maps.Analytics.Plugin.Controls.SetupTab.DatasetParameters.AcquisitionMode
{
    public class AcquisitionModeParameterViewModel : DatasetParameterViewModelBase
    {
        private Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset.AnalyticsDatasetParameters.IAnalyticsAcquisitionMode acquisitionMode;

        private Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.TileLayer.LayerData.IAnalyticsLayerData
            currentAnalyticsLayerData;

        /// <summary>
        /// The setter stores the value, notifies the binding and raises AcquisitionModeChanged. It
        /// then notifies CentroidModeSelected, because that property is derived from this one.
        /// </summary>
        public string AcquisitionMode
        {
            get { return acquisitionMode.Value; }
            set
            {
                acquisitionMode.Value = value;
                OnPropertyChanged();
                AcquisitionModeChanged?.Invoke(this, EventArgs.Empty);

                // raise event on CentroidModeSelected visibility changed
                OnPropertyChanged(nameof(CentroidModeSelected));
            }
        }

        public event EventHandler AcquisitionModeChanged;

        public List<string> AvailableAcquisitionMode { get; private set; }

        /// <summary>
        /// True only when the current mode text equals the exact label "Centroid (beta)"; any other
        /// value, including null, gives false.
        /// </summary>
        public bool CentroidModeSelected => AcquisitionMode == "Centroid (beta)";

        /// <summary>
        /// This is the inverse of the layer data's SkipEdgeParticles flag: checking the box clears
        /// the skip flag, and unchecking it sets the flag.
        /// </summary>
        public bool IncludeEdgeParticles
        {
            get
            {
                return !currentAnalyticsLayerData.SkipEdgeParticles;
            }
            set
            {
                currentAnalyticsLayerData.SkipEdgeParticles = !value;
                OnPropertyChanged();
            }
        }

        public void StartWatching(Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset.AnalyticsDatasetParameters.IAnalyticsAcquisitionMode acquisitionMode, Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.TileLayer.LayerData.IAnalyticsLayerData currentAnalyticsLayerData)
        {
            this.acquisitionMode = acquisitionMode;
            this.currentAnalyticsLayerData = currentAnalyticsLayerData;
            AvailableAcquisitionMode = acquisitionMode.GetAvailableAcquisitionModes().ToList();
            // Assigning through the property writes the same value back, but it also raises
            // AcquisitionModeChanged for subscribers.
            AcquisitionMode = acquisitionMode.Value;
            UpdateParameterWatched(acquisitionMode);
            OnPropertyChanged(nameof(AvailableAcquisitionMode));
            OnPropertyChanged(nameof(AcquisitionMode));
        }
    }
}
