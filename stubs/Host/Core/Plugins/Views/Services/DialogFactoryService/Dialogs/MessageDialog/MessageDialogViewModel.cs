// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Views.Services.DialogFactoryService.Dialogs.MessageDialog
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Input;
    using Maps.Common.Services;
    using Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs;
    using Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.MessageDialog;
    using Maps.Plugins.Interfaces.Services.DialogService;
    using Maps.Plugins.ViewModels;
    using Maps.Plugins.Views.Services.DialogFactoryService.Dialogs.Buttons;

    /// <summary>
    /// A dialog with a title, a content view model and buttons; ShowDialog hands it to the host's
    /// dialog service.
    /// </summary>
    public class MessageDialogViewModel<T> : ViewModelBase, IDialogViewModel
        where T : class
    {
        private readonly Dictionary<ButtonViewModel, Result> buttonResults = new Dictionary<ButtonViewModel, Result>();
        private string title;
        private T content;

        public MessageDialogViewModel()
        {
            OkCommand = new MapsCommand(_ => CloseWith(Result.Ok));
            CancelCommand = new MapsCommand(_ => CloseWith(Result.Cancel));
        }

        public event EventHandler Closed;

        public string Title
        {
            get => title;
            set
            {
                title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        public T Content
        {
            get => content;
            set
            {
                content = value;
                OnPropertyChanged(nameof(Content));
            }
        }

        public ICommand OkCommand { get; set; }

        public ICommand CancelCommand { get; set; }

        public ObservableCollection<ButtonViewModel> Buttons { get; } = new ObservableCollection<ButtonViewModel>();

        public Result Result { get; set; }

        public bool IsModal { get; set; } = true;

        public bool IsOpen { get; private set; }

        /// <summary>
        /// Buttons added by SetButtonPreset give their preset's result; others (added by
        /// subclasses) count as Ok.
        /// </summary>
        public IList<Result> ButtonResults => Buttons.Select(b => buttonResults.TryGetValue(b, out var r) ? r : Result.Ok).ToList();

        public void SetButtonPreset(ButtonPreset preset)
        {
            Buttons.Clear();
            buttonResults.Clear();
            switch (preset)
            {
                case ButtonPreset.Ok:
                    AddButton("OK", OkCommand, Result.Ok);
                    break;
                case ButtonPreset.OkCancel:
                case ButtonPreset.DoOrCancel:
                    AddButton("OK", OkCommand, Result.Ok);
                    AddButton("Cancel", CancelCommand, Result.Cancel);
                    break;
                case ButtonPreset.YesNo:
                    AddButton("Yes", new MapsCommand(_ => CloseWith(Result.Yes)), Result.Yes);
                    AddButton("No", new MapsCommand(_ => CloseWith(Result.No)), Result.No);
                    break;
            }
        }

        /// <summary>
        /// Shows the dialog through the host's dialog service; with a modal dialog, returns once
        /// it is closed.
        /// </summary>
        public void ShowDialog()
        {
            IsOpen = true;
            var dialogService = MapsServices.GetService<IDialogService>();
            if (dialogService == null)
            {
                throw new InvalidOperationException("The host has no dialog service.");
            }

            dialogService.ShowDialog(this);
        }

        public void Close()
        {
            IsOpen = false;
            Closed?.Invoke(this, EventArgs.Empty);
        }

        private void CloseWith(Result result)
        {
            Result = result;
            Close();
        }

        private void AddButton(string text, ICommand command, Result result)
        {
            var button = new ButtonViewModel(command) { Text = text, AutomationId = text + "Button" };
            buttonResults[button] = result;
            Buttons.Add(button);
        }
    }
}
