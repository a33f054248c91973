using System.IO;
using System.Linq;
using Maps.Analytics.Plugin.Controls.Workflow.SegmentationWizard.Steps;
using Maps.Plugins.Interfaces;
using Maps.Plugins.ViewModels;

namespace Maps.Analytics.Plugin.Controls.Workflow.SegmentationWizard.ViewModels
{
    /// <summary>
    /// View model for the final step, which saves the segmentation settings under a name the user
    /// types in.
    /// </summary>
    public class SaveSettingsStepViewModel : ViewModelBase
    {
        private readonly SaveSettingsStep step;
        private string settingsFileName;
        private string cannotSaveSettingsToolTip;

        /// <summary>
        /// Gets the save settings command.
        /// </summary>
        /// <value>
        /// The save settings command.
        /// </value>
        public IMapsCommand SaveSettingsCommand { get; }

        /// <summary>
        /// Gets or sets the name of the settings file.
        /// </summary>
        /// <value>
        /// The name of the settings file.
        /// </value>
        public string SettingsFileName
        {
            get => settingsFileName;
            set
            {
                settingsFileName = value;
                OnPropertyChanged();
                // The command's enabled state depends on the name, so it is re-queried on every
                // edit; that query also refreshes the tooltip.
                SaveSettingsCommand.RaiseCanExecuteChanged();
            }
        }
        
        /// <summary>
        /// Gets or sets the cannot save settings tool tip.
        /// </summary>
        /// <value>
        /// The cannot save settings tool tip.
        /// </value>
        public string CannotSaveSettingsToolTip
        {
            get => cannotSaveSettingsToolTip;
            set
            {
                cannotSaveSettingsToolTip = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets the BSE image.
        /// </summary>
        /// <value>
        /// The BSE image.
        /// </value>
        public System.Windows.Media.ImageSource BseImage => step.BseImage;

        /// <summary>
        /// Gets the threshold mask image.
        /// </summary>
        /// <value>
        /// The threshold mask image.
        /// </value>
        public System.Windows.Media.ImageSource ThresholdMaskImage => step.ThresholdMaskImage;

        /// <summary>
        /// Gets the particles image.
        /// </summary>
        /// <value>
        /// The particles image.
        /// </value>
        public System.Windows.Media.ImageSource ParticlesImage => step.ParticlesImage;

        /// <summary>
        /// Gets the grains image.
        /// </summary>
        /// <value>
        /// The grains image.
        /// </value>
        public System.Windows.Media.ImageSource GrainsImage => step.GrainsImage;

        /// <summary>
        /// Gets a value indicating whether [show grain image].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [show grain image]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowGrainImage => step.ShowGrainImage;

        /// <summary>
        /// Initializes a new instance of the <see cref="SaveSettingsStepViewModel"/> class.
        /// </summary>
        /// <param name="step">The step.</param>
        public SaveSettingsStepViewModel(SaveSettingsStep step)
        {
            this.step = step;
            step.InitializationRequested += Step_ResetRequested;
            step.UIUpdateRequested += Step_UIUpdateRequested;
            SaveSettingsCommand = new MapsCommand(_ => SaveSettings(), CanSaveSettings);
        }

        /// <summary>
        /// Called when [dispose].
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> [disposing].</param>
        protected override void OnDispose(bool disposing)
        {
            if (disposing)
            {
                step.InitializationRequested -= Step_ResetRequested;
                step.UIUpdateRequested -= Step_UIUpdateRequested;
            }

            base.OnDispose(disposing);
        }

        private void Step_UIUpdateRequested()
        {
            OnPropertyChanged(nameof(BseImage));
            OnPropertyChanged(nameof(ThresholdMaskImage));
            OnPropertyChanged(nameof(ParticlesImage));
            OnPropertyChanged(nameof(GrainsImage));
            OnPropertyChanged(nameof(ShowGrainImage));
        }

        private void SaveSettings()
        {
            step.SaveSettings(SettingsFileName);
        }

        /// <summary>
        /// Besides returning whether saving is allowed, this sets CannotSaveSettingsToolTip to
        /// explain why not, and clears it to null when the name is valid.
        /// </summary>
        private bool CanSaveSettings()
        {
            CannotSaveSettingsToolTip = null;

            // Null, empty and a name made only of spaces count as missing.
            if (string.IsNullOrWhiteSpace(SettingsFileName))
            {
                CannotSaveSettingsToolTip = "Please enter a name for the segmentation settings";
                return false;
            }

            // The name is checked as a file name, so any character Path.GetInvalidFileNameChars
            // reports blocks saving. For example, "run/1" is rejected because of '/'.
            if (SettingsFileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                // Control characters are filtered out of the listed characters because they cannot
                // be displayed in a tooltip.
                CannotSaveSettingsToolTip = $"Invalid character in name. Name cannot contain {string.Join(" ", Path.GetInvalidFileNameChars().Where(c => !char.IsControl(c)))}";
                return false;
            }

            return true;
        }

        private void Step_ResetRequested()
        {
            // Setting the name to empty after a reset disables saving until a new name is entered.
            SettingsFileName = string.Empty;
        }
    }
}
