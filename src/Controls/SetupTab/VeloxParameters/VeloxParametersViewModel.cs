/*
 * Backs the Velox setup panel. It asks the current tile layer's analytics dataset to set itself
 * up, then turns the result into a resolution, a tile dwell time and error flags for the view.
 * When Velox reports no resolution, sizes are read from the Velox ini file and the user may edit
 * them under a non-blocking warning. Choosing an unsupported resolution resets the dataset and
 * raises a blocking error. ErrorMessage and SetupResult are rebuilt from the current state on each
 * read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Input;
using Fei.Applications.Perseus.Base.Types;
using Fei.Applications.Perseus.Plugin.TEM.Manager;
using Fei.Types;
using Maps.Analytics.Plugin.PublicServices.AnalyticsProvider.Dataset;
using Maps.Analytics.Velox.Controls;
using Maps.Common.Utils;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset;
using Maps.Plugins.Services;
using Maps.Plugins.Services.AnalyticsService;
using Maps.Plugins.ViewModels;
using Maps.Plugins.ViewModels.Validation;

namespace Maps.Analytics.Plugin.Controls.SetupTab.VeloxParameters
{
    public class VeloxParametersViewModel : ViewModelBase
    {
        private const string ensureValueMatchesErrorMessage = "Please ensure value is the same as in Velox";

        private readonly IMicroscopeManager MicroscopeManager;
        private readonly ISelectionService SelectionService;

        private ScanResolutionDisplay resolution;
        /// <summary>
        /// True when Setup found no resolution reported by Velox; it decides whether the Resolution
        /// setter attaches the non-blocking warning.
        /// </summary>
        private bool isResolutionEnabled;
        private ValidationError currentResolutionError;

        private Dwell tileTime;

        public VeloxParametersViewModel(
            IMicroscopeManager microscopeManager,
            ISelectionService selectionService)
        {
            MicroscopeManager = microscopeManager;
            SelectionService = selectionService;
            QuantificationSelectionViewModel = new QuantificationSelectionViewModel();

            FromVeloxCommand = new MapsCommand(
                (_) =>
                {
                    Setup();
                },
                () => true,
                nameof(FromVeloxCommand));
        }

        public QuantificationSelectionViewModel QuantificationSelectionViewModel { get; }

        public ICommand FromVeloxCommand { get; private set; }

        /// <summary>
        /// Rebuilt on each read from the TEM microscope manager. Any other manager type yields an
        /// empty list, and then every resolution is rejected as unsupported.
        /// </summary>
        public List<ScanResolutionDisplay> AvailableResolutions
        {
            get
            {
                if (!(MicroscopeManager is ITemMicroscopeManager temMicroscopeManager))
                {
                    return new List<ScanResolutionDisplay>();
                }

                return temMicroscopeManager
                    .GetAvailableResolutions()
                    .Select(res => new ScanResolutionDisplay(res))
                    .ToList();
            }
        }

        public ScanResolutionDisplay Resolution
        {
            get
            {
                return resolution;
            }

            set
            {
                if (AvailableResolutions.Contains(value))
                {
                    var analyticsDataset = CurrentTileLayer.GetAnalyticsDataset();
                    // Runs Setup without its resolution steps so the value being assigned is not
                    // overwritten and the setter is not re-entered.
                    if (!analyticsDataset.CanAcquire)
                    {
                        Setup(false);
                    }
                 
                    resolution = value;
                    // Only a resolution the user may edit (one not reported by Velox) gets this
                    // warning. It is non-blocking, so ErrorMessage does not list it as a setup
                    // step.
                    ResolutionError = isResolutionEnabled ? new ValidationError($"Selected resolution might not be the same as in Velox.\n{ensureValueMatchesErrorMessage}", true) : null;
                    OnPropertyChanged(nameof(Resolution));
                    OnPropertyChanged(nameof(SetupResult));
                }
                else
                {
                    // An unsupported value resets the dataset, clears the stored resolution to its
                    // default and sets a blocking error, which ErrorMessage lists as the square
                    // image size step.
                    CurrentTileLayer.GetAnalyticsDataset().Reset();

                    resolution = default(ScanResolutionDisplay);
                    ResolutionError = new ValidationError($"Selected resolution is not supported.\n{ensureValueMatchesErrorMessage}", false);
                    OnPropertyChanged(nameof(Resolution));
                }
            }
        }

        public bool IsResolutionEnabled
        {
            get
            {
                // The field is editable only when Setup found no Velox resolution and an error or
                // warning is showing; a resolution reported by Velox keeps it locked.
                return this.isResolutionEnabled && ResolutionError != null;
            }
        }

        public ValidationError ResolutionError
        {
            get
            {
                return this.currentResolutionError;
            }

            set
            {
                this.currentResolutionError = value;
                OnPropertyChanged(nameof(this.ResolutionError));
                OnPropertyChanged(nameof(IsResolutionEnabled));
            }
        }

        public Dwell TileTime
        {
            get
            {
                return this.tileTime;
            }

            set
            {
                // A RawValue of -1 is treated as a dwell error: TileTime becomes null and
                // ErrorMessage asks for AutoStop.
                if (value.RawValue == -1)
                {
                    HasDwellTimeError = true;
                    tileTime = null;
                }
                else
                {
                    HasDwellTimeError = false;
                    tileTime = value;
                }
                
                OnPropertyChanged(nameof(TileTime));
            }
        }

        /// <summary>
        /// This flag and HasDetectorError are set by Setup and the TileTime setter and raise no
        /// change notification of their own.
        /// </summary>
        public bool HasDwellTimeError { get; set; }

        public bool HasDetectorError { get; set; }

        public string ErrorMessage
        {
            get
            {
                // The header lines always appear. Each step is added only for its flag, and a
                // non-blocking resolution warning adds no step.
                var sb = new StringBuilder();
                sb.AppendLine("Velox does not appear to be set up correctly.");
                sb.Append("For correct setup please do the following:");
                if (HasDetectorError)
                {
                    sb.AppendLine();
                    sb.Append("  - Select a detector");
                }

                if (ResolutionError != null
                    && !ResolutionError.IsNotBlocking)
                {
                    sb.AppendLine();
                    sb.Append("  - Choose a square image size");
                }

                if (HasDwellTimeError)
                {
                    sb.AppendLine();
                    sb.Append("  - Enable AutoStop");
                }

                return  sb.ToString();
            }
        }

        public IAnalyticsSetupResult SetupResult
        {
            get
            {
                // Zero width or height is reported as null. Only the detector flag decides
                // IsProviderSetupProperly; resolution and dwell errors do not affect it.
                return new AnalyticsSetupResult()
                {
                    ResolutionWidth = Resolution.Resolution.Width == 0 ? (int?)null : Resolution.Resolution.Width,
                    ResolutionHeight = Resolution.Resolution.Height == 0 ? (int?)null : Resolution.Resolution.Height,
                    IsProviderSetupProperly = !HasDetectorError,
                };
            }
        }

        private ITileLayer CurrentTileLayer
        {
            get
            {
                // Null when the current selection is not a tile layer.
                return SelectionService.CurrentLayer as ITileLayer;
            }
        }

        /// <summary>
        /// Runs the dataset's own setup and copies its findings into this view model. A null result
        /// resets the dataset and leaves every field as it was. With changeResolution false, only
        /// the dwell time and detector flag are refreshed; the Resolution setter relies on this to
        /// avoid recursing into itself.
        /// </summary>
        public void Setup(bool changeResolution = true)
        {
            var analyticsDataset = CurrentTileLayer.GetAnalyticsDataset();
            var setupResult = analyticsDataset.Setup();

            if (setupResult == null)
            {
                analyticsDataset.Reset();
                return;
            }

            if (changeResolution)
            {
                // A missing width or height means Velox gave no resolution, so the ini file is
                // tried and the user may edit the value under a warning.
                if (!setupResult.ResolutionHeight.HasValue
                    || !setupResult.ResolutionWidth.HasValue)
                {
                    isResolutionEnabled = true;
                    LoadFromIni(setupResult);
                    ResolutionError = new ValidationError($"Selected resolution might not be the same as in Velox.\n{ensureValueMatchesErrorMessage}", true);
                }
                else
                {
                    isResolutionEnabled = false;
                    ResolutionError = null;
                }
            }

            // The TileTime setter also sets or clears HasDwellTimeError from this estimate.
            TileTime = new Dwell(analyticsDataset.EstimatedTime);
            HasDetectorError = !setupResult.IsProviderSetupProperly;

            if (changeResolution
                && setupResult.ResolutionWidth.HasValue
                && setupResult.ResolutionHeight.HasValue)
            {
                // Also reached when LoadFromIni filled both sizes. Assigning through the property
                // checks the size against the supported list and may call Setup(false).
                Resolution = new ScanResolutionDisplay(new ScanResolution(setupResult.ResolutionWidth.Value, setupResult.ResolutionHeight.Value));
            }
        }

        /// <summary>
        /// Fills missing sizes from the Velox settings file in the roaming app-data folder; a
        /// missing file leaves the result unchanged. The setting drops its first six characters and
        /// its last one, then splits on spaces: the first part is the width, the second the height.
        /// </summary>
        private void LoadFromIni(IAnalyticsSetupResult setupResult)
        {
            var pathToVeloxIni = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                @"Brimerel Scientific Velox\Velox.ini");

            IniParser parser;
            try
            {
                parser = new IniParser(pathToVeloxIni);
            }
            catch (FileNotFoundException)
            {
                return;
            }

            var resolutionString = parser.GetSetting("StemConfigWrapper", "0\\Resolution");
            var arraySplit = resolutionString?.Substring(6, resolutionString.Length - 7).Split(' ');

            // A width that fails to parse stays unset, and the height is still tried on its own.
            if (arraySplit != null
                && int.TryParse(arraySplit[0], out var width))
            {
                setupResult.ResolutionWidth = width;
            }

            if (arraySplit != null
                && int.TryParse(arraySplit[1], out var height))
            {
                setupResult.ResolutionHeight = height;
            }
        }
    }
}
