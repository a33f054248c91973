// Stand-in for the host application's services (in memory, for an example host and tests): not the real product.
namespace Maps.Plugins.Services.Host
{
    using System;
    using System.Linq;
    using System.Threading;
    using Maps.Plugins.Interfaces.Services.DialogFactoryService;
    using Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs;
    using Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.MessageDialog;
    using Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.ProgressDialog;
    using Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.ProgressDialog.Contents;
    using Maps.Plugins.Interfaces.Services.DialogService;

    /// <summary>
    /// Prints every dialog to the console and answers it: with Answer when set, otherwise with the
    /// first button of the dialog. Prompts answer with PromptPath (Cancel when it is null).
    /// </summary>
    public class DialogService : IDialogService, ICoreDialogService, IDialogFactoryService
    {
        /// <summary>
        /// The answer to every dialog; null answers with the dialog's first button.
        /// </summary>
        public Result? Answer { get; set; }

        /// <summary>
        /// The file or folder every prompt answers with; null cancels prompts.
        /// </summary>
        public string PromptPath { get; set; }

        public Result ShowMessage(string title, string message, ButtonPreset buttonPreset, DialogIcon icon)
        {
            var result = Answer ?? FirstButton(buttonPreset);
            Console.WriteLine($"[dialog {icon}] {title}: {message} -> {result}");
            return result;
        }

        public void ShowDialog(IDialogViewModel dialog)
        {
            dialog.Result = Answer ?? dialog.ButtonResults.DefaultIfEmpty(Result.Ok).First();
            Console.WriteLine($"[dialog] {dialog.Title} -> {dialog.Result}");
            if (dialog.IsModal)
            {
                dialog.Close();
            }
        }

        public void ShowUnexpectedError(string message, Exception exception, bool showDetails = false)
        {
            Console.WriteLine($"[error] {message}: {exception?.Message}");
        }

        public IProgressDialog ShowWaitingDialog(string message, string title)
        {
            Console.WriteLine($"[waiting] {title}: {message}");
            return new ProgressDialog(message);
        }

        public FilePromptResults PromptForOpenFile(string title, string initialDirectory, string fileName, string filter, string defaultExtension)
        {
            Console.WriteLine($"[prompt] {title} -> {PromptPath ?? "cancelled"}");
            return new FilePromptResults(PromptPath == null ? Result.Cancel : Result.Ok, PromptPath);
        }

        public DirectoryPromptResults PromptForDirectory(string initialDirectory, string description, bool showNewFolderButton, Environment.SpecialFolder rootFolder)
        {
            Console.WriteLine($"[prompt] {description} -> {PromptPath ?? "cancelled"}");
            return new DirectoryPromptResults(PromptPath == null ? Result.Cancel : Result.Ok, PromptPath);
        }

        public void PromptToChangeProjectHolder()
        {
            Console.WriteLine("[prompt] Change the project's holder");
        }

        public IProgressDialog CreateProgressDialog(string title, string description)
        {
            Console.WriteLine($"[progress] {title}: {description}");
            return new ProgressDialog(description);
        }

        public ICustomContentDialog CreateCustomContentDialog(string title, object contentViewModel, ButtonPreset buttonPreset, object contentAlignment, bool isModal)
        {
            return new CustomContentDialog(this, title, buttonPreset);
        }

        private static Result FirstButton(ButtonPreset preset)
        {
            return preset == ButtonPreset.YesNo ? Result.Yes : Result.Ok;
        }

        private class ProgressDialog : IProgressDialog, IProgressDialogContent
        {
            private readonly CancellationTokenSource cancellation = new CancellationTokenSource();

            public ProgressDialog(string description)
            {
                Description = description;
            }

            public bool IsCancelVisible { get; set; }

            public CancellationToken CancellationToken => cancellation.Token;

            public IProgressDialogContent Content => this;

            public string Description { get; set; }

            public double Progress { get; set; }

            public void UpdateProgress(double progress)
            {
                Progress = progress;
            }

            public void ShowDialog()
            {
            }

            public void Dispose()
            {
                cancellation.Dispose();
            }
        }

        private class CustomContentDialog : ICustomContentDialog
        {
            private readonly DialogService owner;
            private readonly string title;
            private readonly ButtonPreset preset;

            public CustomContentDialog(DialogService owner, string title, ButtonPreset preset)
            {
                this.owner = owner;
                this.title = title;
                this.preset = preset;
                OkCommand = new ViewModels.MapsCommand(_ => Result = Result.Ok);
                CancelCommand = new ViewModels.MapsCommand(_ => Result = Result.Cancel);
            }

            public System.Windows.Input.ICommand OkCommand { get; }

            public System.Windows.Input.ICommand CancelCommand { get; }

            public Result Result { get; private set; }

            public void AddCustomButton(string text, System.Windows.Input.ICommand command, bool isDefault, bool isCancel, bool listenForEnterKey, string automationName)
            {
            }

            public void ShowDialog()
            {
                Result = owner.Answer ?? FirstButton(preset);
                Console.WriteLine($"[dialog] {title} -> {Result}");
            }
        }
    }
}
