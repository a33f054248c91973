// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces.Services.DialogService
{
    using System;
    using Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs;
    using Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.MessageDialog;
    using Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.ProgressDialog;

    /// <summary>
    /// Shows messages, waiting dialogs and file or folder prompts.
    /// </summary>
    public interface IDialogService
    {
        Result ShowMessage(string title, string message, ButtonPreset buttonPreset, DialogIcon icon);

        /// <summary>
        /// Shows a dialog view model; a modal one is answered and closed before this returns.
        /// </summary>
        void ShowDialog(IDialogViewModel dialog);

        void ShowUnexpectedError(string message, Exception exception, bool showDetails = false);

        /// <summary>
        /// Shows a waiting dialog until the returned dialog is disposed.
        /// </summary>
        IProgressDialog ShowWaitingDialog(string message, string title);

        FilePromptResults PromptForOpenFile(string title, string initialDirectory, string fileName, string filter, string defaultExtension);

        DirectoryPromptResults PromptForDirectory(string initialDirectory, string description, bool showNewFolderButton, Environment.SpecialFolder rootFolder);
    }
}
