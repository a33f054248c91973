using Maps.Analytics.Plugin.Controls.SetupTab.DatasetParameters;
using Maps.Analytics.Plugin.Controls.SetupTab.MissingSetupParametersDialog;
using Maps.Analytics.Plugin.Controls.SetupTab.SetupDialog;
using Maps.Analytics.Plugin.Services;
using Maps.Analytics.Plugin.Services.FdiService;
using Maps.Analytics.Plugin.Services.FdiStatusService;
using Maps.Common.Services;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.AnalyticsService;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset;
using Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs;
using Maps.Plugins.Services.AnalyticsService;
using Maps.Plugins.ViewModels;
using System;
using System.Collections.Generic;

namespace Maps.Analytics.Plugin.Controls.SetupTab
{
    /// <summary>
    /// Handles the setup of a <see cref="IAnalyticsDataset" />
    /// </summary>
    public class SetupCommand : Command
    {
        /// <summary>
        /// All services are resolved on each access rather than held, so replaced registrations
        /// take effect.
        /// </summary>
        IFdiService Fdi { get { return AnalyticsServices.GetService<IFdiService>(); } }

        private ISelectionService selectionService { get { return AnalyticsServices.GetService<ISelectionService>(); } }
        private IFdiStatusService fdiStatus { get { return AnalyticsServices.GetService<IFdiStatusService>(); } }
        private IAnalyticsService analyticsService { get { return MapsServices.GetService<IAnalyticsService>(); } }

        public SetupCommand()
        {
            Name = "SetupCommand";
            // Subscribed for the command's lifetime and never detached, so the selection and
            // status services keep this command alive.
            selectionService.CurrentLayerChanged += Selection_CurrentLayerChanged;
            fdiStatus.ConnectedStatusChanged += FdiStatus_ConnectedStatusChanged;
            // Runs off the UI thread without the wait cursor; the dialogs shown in execute are
            // opened from that background call.
            IsAsynchronous = true;
            IsExecutedOnUiThread = false;
            ShowWaitCursor = false;
        }

        private void FdiStatus_ConnectedStatusChanged(object sender, EventArgs e)
        {
            RaiseCanExecuteChanged();
        }

        private void Selection_CurrentLayerChanged(object sender, EventArgs e)
        {
            RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Null when nothing is selected or the selection is not a tile layer; execute relies on
        /// canExecute having ruled that out.
        /// </summary>
        private ITileLayer CurrentTileLayer => selectionService.CurrentLayer as ITileLayer;

        protected override void execute(object parameter)
        {
            // Get the AnalyticsDataset for the current (selected) layer.
            var dataset = CurrentTileLayer.GetAnalyticsDataset();
            // Create the setup dialog view model and show it as a modal dialog.
            var setupDialogVM = new SetupDialogViewModel();
            setupDialogVM.ShowDialog();
            if (setupDialogVM.Result == MessageDialog.Result.Ok)
            {
                // Apply the setup to the dataset.
                var setupResult = dataset.Setup();
                // Either dimension missing triggers the prompt, even if the other was supplied.
                if (setupResult.ResolutionHeight == null || setupResult.ResolutionWidth == null)
                {
                    // The resolution parameters don't necessarily appear within the standard UI.
                    // Use a new dialog to collect any missing parameters, such as the resolution page size.
                    var df = new MissingSetupParametersViewModel(setupResult);
                    df.ShowDialog();
                    if (df.Result == MessageDialog.Result.Ok)
                    {
                        // The casts assume the dialog only returns OK with both values set; a null
                        // here would throw.
                        setupResult.ResolutionWidth = (int)df.ResolutionWidth;
                        setupResult.ResolutionHeight = (int)df.ResolutionHeight;
                        // The current layer is updated before others so it receives the completed
                        // resolution first.
                        analyticsService.UpdateTileLayer(CurrentTileLayer, setupResult);

                        UpdateOtherEdsTileSets(setupResult);
                    }
                    else
                    {
                        // The missing parameters were not given, so reset the dataset.
                        dataset.Reset();
                    }
                }
                else
                { 
                    analyticsService.UpdateTileLayer(CurrentTileLayer, setupResult);
                    UpdateOtherEdsTileSets(setupResult);
                }
            }
        }

        protected override bool canExecute()
        {
            // GetAnalyticsDataset is called twice; the null check on the first call guards
            // CanSetup on the second.
            return fdiStatus.ConnectedStatus == FdiConnectedStatus.CONNECTED 
                && analyticsService.IsAvailable 
                && selectionService.CurrentLayer?.GetAnalyticsDataset() != null 
                && selectionService.CurrentLayer.GetAnalyticsDataset().CanSetup;
        }

        /// <summary>
        /// Copies the setup to every acquisition-enabled tile layer, which includes the current one
        /// again.
        /// </summary>
        private void UpdateOtherEdsTileSets(IAnalyticsSetupResult setupResult)
        {
            // only update tile sets that have not been acquired if the current FDI does not support queues
            // if we do support queues the user can decide if they need to re-acquire tiles in other queues.
            if (!Fdi.Fdi.IsQueuingSupported)
            {
                // Candidates are collected first, then filtered, so the acquired check is done
                // only for enabled layers.
                var affectedTileLayers = new List<ITileLayer>();

                var allLayers = MapsServices.GetService<ILayersManagerService>().GetAllLayers();

                foreach (var layer in allLayers)
                {
                    if (layer is ITileLayer tl)
                    {
                        if (analyticsService.Current.GetDataset(tl).IsAcquisitionEnabled)
                        {
                            affectedTileLayers.Add(tl);
                        }
                    }
                }

                foreach (var tl in affectedTileLayers)
                {
                    // Layers that already hold tiles keep their old setup so existing tiles stay
                    // consistent with it.
                    if (!tl.HasAcquiredTiles)
                    {
                        analyticsService.UpdateTileLayer(tl, setupResult);
                    }
                }
            }
        }
    }
}
