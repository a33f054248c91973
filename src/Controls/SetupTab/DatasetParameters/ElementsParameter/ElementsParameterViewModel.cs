using System.Linq;
using System.Windows;
using System.Windows.Input;
using Maps.Analytics.Plugin.Controls.ElementsTable;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset.AnalyticsDatasetParameters;
using Maps.Plugins.ViewModels;

namespace Maps.Analytics.Plugin.Controls.SetupTab.DatasetParameters.ElementsParameter
{
    /// <summary>
    /// Shows the dataset element list as one comma-separated line and edits it through a dialog.
    /// </summary>
    public class ElementsParameterViewModel : DatasetParameterViewModelBase
    {
        private IAnalyticsElements elements;
        private string selectedElements;

        /// <summary>
        /// Element selection lauch
        /// </summary>
        public ICommand SelectElementsCommand { get; }

        /// <summary>
        /// Flattened list of user selected elements
        /// </summary>
        public string SelectedElements
        {
            get => selectedElements;
            set
            {
                selectedElements = value;
                OnPropertyChanged(nameof(SelectedElements));
            }
        }

        public ElementsParameterViewModel()
        {
            SelectElementsCommand = new MapsCommand(_ => SelectElements());
        }

        /// <summary>
        /// Watches element list on dataset parameters
        /// </summary>
        /// <param name="elements">Element list</param>
        public void StartWatching(IAnalyticsElements elements)
        {
            this.elements = elements;
            // SelectedElements is only a display copy; changes made elsewhere to the element list
            // are not reflected until StartWatching runs again.
            this.SelectedElements = GetFlattenedElementList(elements.GetElements());
            base.UpdateParameterWatched(elements);
            OnPropertyChanged(nameof(SelectedElements));
        }

        /// <summary>
        /// Method to convert element list to a string
        /// </summary>
        /// <param name="elementsList">List of elements to be flattened</param>
        /// <returns>String of list elements that is a comma separated string</returns>
        private string GetFlattenedElementList(System.Collections.Generic.List<string> elementsList)
        {
            var s = "";
            var count = 0;
            foreach (var element in elementsList)
            {
                s += element;
                // Counts the elements, so every element but the last is followed by a separator,
                // also one equal to the last: A, B, A yields "A, B, A".
                if (++count < elementsList.Count)
                {
                    s += ", ";
                }
            }

            return s;
        }

        private void SelectElements()
        {
            // The dialog starts from the dataset's current elements.
            var viewModel = new SelectElementsViewModel { SelectedElements = elements.GetElements() };
            var dialog = base.DialogFactoryService.CreateCustomContentDialog("Select Elements", viewModel, Plugins.Interfaces.Services.DialogFactoryService.Dialogs.MessageDialog.ButtonPreset.DoOrCancel, HorizontalAlignment.Right, true);
            dialog.AddCustomButton("OK", dialog.OkCommand, isDefault: true, isCancel: false, listenForEnterKey: true, automationName: "Selects elements");
            dialog.AddCustomButton("Cancel", dialog.CancelCommand, isDefault: false, isCancel: true, listenForEnterKey: true, automationName: "Cancel elements selection");
            dialog.ShowDialog();
            // Only OK writes the selection to the dataset and the summary; Cancel or closing the
            // dialog leaves both unchanged.
            if (dialog.Result == Plugins.Interfaces.Services.DialogFactoryService.Dialogs.MessageDialog.Result.Ok)
            {
                elements.SetElements(viewModel.SelectedElements);
                SelectedElements = GetFlattenedElementList(viewModel.SelectedElements);
            }
        }
    }
}
