// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs
{
    using System.Windows.Input;
    using Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.MessageDialog;

    /// <summary>
    /// A dialog around a view model the host shows through its view lookup.
    /// </summary>
    public interface ICustomContentDialog
    {
        ICommand OkCommand { get; }

        ICommand CancelCommand { get; }

        Result Result { get; }

        void AddCustomButton(string text, ICommand command, bool isDefault, bool isCancel, bool listenForEnterKey, string automationName);

        void ShowDialog();
    }
}
