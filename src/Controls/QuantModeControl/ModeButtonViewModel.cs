/*
 * Holds the bindable state of one quantification mode button: the channel group it stands for, its
 * label, and selected and enabled flags that notify only on a real change. CommandParameter
 * returns GroupGuid, so SelectModeCommand learns which group was chosen.
 */
using System;
using Maps.Plugins.Interfaces;
using Maps.Plugins.ViewModels;

namespace Maps.Analytics.Plugin.Controls.QuantModeControl
{
    public class ModeButtonViewModel : ViewModelBase
    {
        public IMapsCommand SelectModeCommand { get; set; }
        public object CommandParameter => GroupGuid;
        public Guid GroupGuid { get; set; }
        public string Content { get; set; }
        private bool isSelected;
        public bool IsSelected
        {
            get => isSelected;
            set
            {
                if (isSelected != value)
                {
                    isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }
        private bool isEnabled;
        public bool IsEnabled
        {
            get => isEnabled;
            // Only code in this assembly can enable a button; the selection view model enables it
            // once its group has at least one channel on the current layer.
            internal set
            {
                if (isEnabled != value)
                {
                    isEnabled = value;
                    OnPropertyChanged(nameof(IsEnabled));
                }
            }
        }
    }
}
