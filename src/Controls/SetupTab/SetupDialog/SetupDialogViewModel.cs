/*
 * Setup dialog that shows SetupDialogContentViewModel as its content and adds a single "Setup
 * Complete" button. The button's command sets the Ok result and closes the dialog.
 */
using Maps.Plugins.Views.Services.DialogFactoryService.Dialogs.MessageDialog;
using Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.MessageDialog.Contents;
using Maps.Plugins.Views.Services.DialogFactoryService.Dialogs.Buttons;
using Maps.Plugins.ViewModels;

namespace Maps.Analytics.Plugin.Controls.SetupTab.SetupDialog
{
    public class SetupDialogViewModel : MessageDialogViewModel<SetupDialogContentViewModel>
    {
        public SetupDialogViewModel(): base()
        {
            Title = "Setup analytics acquisition";
            Content = new SetupDialogContentViewModel();
            // Must be assigned before the button is built, because the button is given this
            // command instance.
            OkCommand = new MapsCommand(_ => SetOkResultAndClose());
            
            // The AutomationId gives UI automation a stable handle on the button.
            var setupButton = new ButtonViewModel(OkCommand) {Text = "Setup Complete", AutomationId = "SetupCompleteButton"};
            Buttons.Add(setupButton);
        }

        private void SetOkResultAndClose()
        {
            Result = Plugins.Interfaces.Services.DialogFactoryService.Dialogs.MessageDialog.Result.Ok;
            Close();
        }
    }
}
