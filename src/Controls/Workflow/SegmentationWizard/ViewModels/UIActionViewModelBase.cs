/*
 * Base for the wizard's view models. It gives subclasses a dialog service and CallOnUIThread,
 * which hands an action to the dispatcher service so notifications can be raised on the UI thread.
 */
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.DialogService;
using Maps.Plugins.ViewModels;
using System;

namespace Maps.Analytics.Plugin.Controls.Workflow.SegmentationWizard.ViewModels
{
    public abstract class UIActionViewModelBase : ViewModelBase
    {
        protected readonly IDialogService dialogService;
        private readonly IDispatcherService dispatcherService;

        public UIActionViewModelBase(IDialogService dialogService, IDispatcherService dispatcherService)
        {
            this.dialogService = dialogService;
            this.dispatcherService = dispatcherService;
        }

        protected void CallOnUIThread(Action action)
        {
            dispatcherService.Invoke(action);
        }
    }
}
