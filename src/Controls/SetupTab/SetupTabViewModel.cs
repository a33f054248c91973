/*
 * Drives the analytics setup tab for whichever tile layer the selection service currently reports,
 * turning selection, job, provider-connection and workflow events into property-change
 * notifications for the bound view. Most displayed state, such as whether EDS acquisition is
 * checked or set up, is read live from the selected layer's analytics dataset rather than stored
 * here. A setup run shows a confirmation dialog, asks the dataset for a setup result, fills any
 * missing resolution through a second dialog, and pushes the result to the current layer and, for
 * providers without queuing, to the other EDS-enabled layers. previousSetupResult is the state
 * shared by Setup, the Velox sub view model, the EDS checkbox and the resolution-match check. The
 * parameter sub view models are built once, only when integrated acquisition is supported, and are
 * re-pointed at the selected layer's dataset on each refresh.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Maps.Analytics.Plugin.Common;
using Maps.Analytics.Plugin.Controls.SetupTab.DatasetParameters.AcquisitionMode;
using Maps.Analytics.Plugin.Controls.SetupTab.DatasetParameters.BseImageParameter;
using Maps.Analytics.Plugin.Controls.SetupTab.DatasetParameters.DwellParameter;
using Maps.Analytics.Plugin.Controls.SetupTab.DatasetParameters.ElementsParameter;
using Maps.Analytics.Plugin.Controls.SetupTab.DatasetParameters.GrainSize;
using Maps.Analytics.Plugin.Controls.SetupTab.DatasetParameters.NanominRecipe;
using Maps.Analytics.Plugin.Controls.SetupTab.DatasetParameters.SegmentationSettings;
using Maps.Analytics.Plugin.Controls.SetupTab.DatasetParameters.XRaySpacing;
using Maps.Analytics.Plugin.Controls.SetupTab.MiningTags;
using Maps.Analytics.Plugin.Controls.SetupTab.MissingSetupParametersDialog;
using Maps.Analytics.Plugin.Controls.SetupTab.SetupDialog;
using Maps.Analytics.Plugin.Controls.SetupTab.VeloxParameters;
using Maps.Analytics.Plugin.Controls.Workflow.SegmentationWizard;
using Maps.Analytics.Plugin.Services;
using Maps.Analytics.Plugin.Services.AnalyticsLayerDataService;
using Maps.Analytics.Plugin.Services.ConfigurationService;
using Maps.Analytics.Plugin.Services.FdiService;
using Maps.Analytics.Plugin.Services.VeloxService;
using Maps.Common.PerseusBase;
using Maps.Common.Services;
using Maps.Licensing.Interfaces;
using Maps.Plugins.Data;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Data.Layer;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.AnalyticsService;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset;
using MessageDialog = Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.MessageDialog;
using Maps.Plugins.Interfaces.Services.DialogService;
using Maps.Plugins.Services;
using Maps.Plugins.Services.AnalyticsService;
using Maps.Plugins.ViewModels;
using Maps.Plugins.ViewModels.Validation;
using Maps.Plugins.ViewModels.Validation.Base;
using Maps.Plugins.ViewModels.Validation.ErrorEntry;
using Maps.Plugins.Views.Services.DialogFactoryService.Dialogs;

namespace Maps.Analytics.Plugin.Controls.SetupTab
{
    /// <summary>
    /// The single validation rule registered in CreateValidationRules goes into the Rules
    /// collection from the base class, keyed on VeloxParametersViewModel.
    /// </summary>
    public class SetupTabViewModel : ValidationViewModelBase
    {
        #region Class constructors, destructor

        /// <summary>
        /// Subscribes to every outside event this instance reacts to; OnDispose detaches the same
        /// set. SelectedLayer is not assigned here, so it stays null and IsEnabled stays false
        /// until the first CurrentLayerChanged. The workflow check is also not run here, so
        /// CanEditMineralogyAcquisitionSettings keeps its false default until a layer, provider,
        /// connection or workflow event arrives.
        /// </summary>
        public SetupTabViewModel()
        {
            SelectionService.CurrentLayerChanged += SelectionService_CurrentLayerChanged;
            JobDirector.CurrentJobChanged += JobDirector_CurrentJobChanged;

            // Created without a can-execute delegate, unlike SetupCommand. Any refusal to enable
            // acquisition is handled inside the IsEdsAcquisitionChecked setter instead.
            ToggleIsAcquisitionAllowedCommand = new MapsCommand(t => { ToggleIsAcquisitionAllowed(); }, // ToggleIsAcquisitionAllowedCommand
                                                                "ToggleIsAcquisitionAllowedCommand");
            // CanSetup is re-queried only when RaiseCanExecuteChanged is called. That happens on
            // layer selection changes, connection status changes and provider changes.
            SetupCommand = new MapsCommand(t => { Setup(); }, // SetupCommand
                                           CanSetup,
                                           "SetupCommand");
            // A second handler on the same selection event; it only refreshes SetupCommand's
            // enabled state.
            SelectionService.CurrentLayerChanged += Selection_CurrentLayerChanged;
            AnalyticsService.AnalyticsProviderChanged += AnalyticsServiceOnAnalyticsProviderChanged;
            // A provider already present gets the connection-status handlers here; a later one
            // gets them in AnalyticsServiceOnAnalyticsProviderChanged.
            providerService = AnalyticsService.Current?.ProviderService;
            if (providerService != null)
            {
                providerService.ConnectedStatusChanged += ProviderService_ConnectedStatusChanged;
                providerService.ConnectedStatusHintChanged += ProviderService_ConnectedStatusHintChanged;
            }

            // The Velox sub view model is created here only if Velox is already in use. Otherwise
            // UpdateParametersViewModels creates it later, once IsVeloxUsed becomes true.
            if (IsVeloxUsed)
            {
                VeloxParametersViewModel =
                    new VeloxParametersViewModel(MicroscopeManager, SelectionService);
                VeloxParametersViewModel.PropertyChanged += VeloxParametersViewModel_PropertyChanged;
            }

            // Runs after the optional Velox sub view model is created. The rule's validity
            // delegate treats a null Velox view model as valid.
            CreateValidationRules();

            // Workflow start and end can change whether the selected layer belongs to a
            // segmentation wizard workflow.
            workflowService.WorkflowStarted += WorkflowService_WorkflowStarted;
            workflowService.WorkflowEnded += WorkflowService_WorkflowEnded;
        }

        private void AnalyticsServiceOnAnalyticsProviderChanged(object sender, EventArgs e)
        {
            // The handlers are detached from the provider service they were attached to before
            // being attached to the new one. This way the replaced provider no longer calls this
            // instance, and each status change runs the handlers exactly once.
            if (providerService != null)
            {
                providerService.ConnectedStatusChanged -= ProviderService_ConnectedStatusChanged;
                providerService.ConnectedStatusHintChanged -= ProviderService_ConnectedStatusHintChanged;
            }

            providerService = AnalyticsService?.Current?.ProviderService;
            if (providerService != null)
            {
                providerService.ConnectedStatusChanged += ProviderService_ConnectedStatusChanged;
                providerService.ConnectedStatusHintChanged += ProviderService_ConnectedStatusHintChanged;
            }

            // These notifications and refresh steps are the same as in
            // ProviderService_ConnectedStatusChanged. A new provider can change the hint, the
            // Velox decision, the setup requirement and the command's availability at once.
            OnPropertyChanged(nameof(Hint));
            OnPropertyChanged(nameof(IsSetupRequired));
            Log.Info($"Setup button hint changed to {Hint}");
            OnPropertyChanged(nameof(IsEdsAcquisitionChecked));
            OnPropertyChanged(nameof(IsVeloxUsed));
            OnPropertyChanged(nameof(IsSetupButtonRequired));

            UpdateParametersViewModels();
            SetupCommand.RaiseCanExecuteChanged();
            CheckIfCurrentTileLayerIsPartOfSegmentationWizardWorkflow();
        }

        /// <summary>
        /// Detaches every handler attached by the constructor, by SelectedLayer and by the lazy
        /// Velox creation, so outside services stop calling into this instance once it is disposed.
        /// </summary>
        protected override void OnDispose(bool disposing)
        {
            if (disposing)
            {
                // Assigned through the property rather than the field, so the setter removes the
                // CanAcquireChanged and AllTilesAreAcquiredChanged handlers from the last selected
                // layer.
                SelectedLayer = null;
                workflowService.WorkflowStarted -= WorkflowService_WorkflowStarted;
                workflowService.WorkflowEnded -= WorkflowService_WorkflowEnded;
                AnalyticsService.AnalyticsProviderChanged -= AnalyticsServiceOnAnalyticsProviderChanged;

                if (VeloxParametersViewModel != null)
                {
                    VeloxParametersViewModel.PropertyChanged -= VeloxParametersViewModel_PropertyChanged;
                }

                SelectionService.CurrentLayerChanged -= Selection_CurrentLayerChanged;
                if (providerService != null)
                {
                    providerService.ConnectedStatusChanged -= ProviderService_ConnectedStatusChanged;
                    providerService.ConnectedStatusHintChanged -= ProviderService_ConnectedStatusHintChanged;
                }

                SelectionService.CurrentLayerChanged -= SelectionService_CurrentLayerChanged;
                JobDirector.CurrentJobChanged -= JobDirector_CurrentJobChanged;
            }

            base.OnDispose(disposing);
        }

        #endregion

        #region Public properties

        /// <summary>
        /// When a provider exists but is not connected, the provider's own hint wins. Otherwise the
        /// text depends only on the license. For example, a connected provider with no license
        /// yields the "license not found" message.
        /// </summary>
        public string Hint
        {
            get
            {
                if (AnalyticsService.Current != null
                 && AnalyticsService.Current.ProviderService.ConnectedStatus != ConnectedStatus.Connected)
                {
                    return AnalyticsService.Current.ProviderService.ConnectedStatusHint;
                }

                return !AnalyticsPlugin.IsLicensed
                           ? "Analytics license not found. Only viewing of previously acquired data is possible."
                           : "Setup Analytics acquisition for this tileset";
            }
        }

        /// <summary>
        /// Enabled only for a tile layer that still has unacquired tiles and is not tied up in a
        /// job. A busy job disables the tab for every layer. A paused job disables it only for
        /// layers the job contains; for example, pausing a job over layer A leaves layer B enabled.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                var selectedTileLayer = selectedLayer as ITileLayer;
                if (selectedTileLayer != null)
                {
                    bool inJob = JobDirector.State == JobState.Busy ||
                                 (JobDirector.State == JobState.Paused &&
                                  JobDirector.CurrentJob is IAcquisitionJob job &&
                                  job.Contains(selectedTileLayer.Guid));
                    return !selectedTileLayer.AllTilesAreAcquired && !inJob;
                }

                return false;
            }
        }

        public ICommand ToggleIsAcquisitionAllowedCommand { get; }

        /// <summary>
        /// Has no backing field: the getter reads IsAcquisitionEnabled from the selected layer's
        /// dataset each time.
        /// </summary>
        public bool IsEdsAcquisitionChecked
        {
            get
            {
                ITileLayer tl = SelectedLayer as ITileLayer;
                return tl != null
                    && AnalyticsService.IsAvailable
                    && AnalyticsService.Current != null
                    && tl.GetAnalyticsDataset().IsAcquisitionEnabled;
            }

            // Enabling first runs the resolution-match check against previousSetupResult, which
            // can show a warning and resize the layer. Once past that check, the setter writes the
            // dataset flag, additive opacity and histogram equalization. If the dataset can
            // already acquire, it also reapplies previousSetupResult to the tile sets.
            set
            {
                if (value && !ResolutionMatchesOtherEdsTileSets(previousSetupResult))
                {
                    // The flag was left untouched. Raising the notification makes the binding
                    // re-read the getter, so a checkbox the user just ticked goes back to
                    // unchecked.
                    OnPropertyChanged(nameof(IsEdsAcquisitionChecked));
                    return;
                }

                var tl = SelectedLayer as ITileLayer;
                if (tl != null
                 && AnalyticsService.IsAvailable)
                {
                    if (AnalyticsService.Current != null)
                    {
                        tl.GetAnalyticsDataset()
                          .IsAcquisitionEnabled = value;
                        if (value)
                        {
                            // Enabling applies the configured default additive opacity; disabling
                            // sets it back to null.
                            tl.AdditiveOpacity = ConfigurationService.Configuration.DefaultAdditiveOpacity;
                        }
                        else
                        {
                            tl.AdditiveOpacity = null;
                        }

                        tl.AutoHistogramEqualization = value;
                    }

                    // Reapplies the last known setup result only when the dataset already reports
                    // CanAcquire, so enabling a layer that was never set up pushes nothing.
                    if (IsSetup)
                    {
                        SetUpdatedValuesToTileSet(previousSetupResult);
                    }
                }

                OnPropertyChanged(nameof(IsEdsAcquisitionChecked));
            }
        }

        public IMapsCommand SetupCommand { get; }

        /// <summary>
        /// Re-evaluated on every read. Notifications for it are raised on layer changes, connection
        /// status changes and provider changes.
        /// </summary>
        public bool IsSetupRequired => AnalyticsService.IsAvailable && !AnalyticsService.Current.ProviderService.HasDatasetParameters;

        /// <summary>
        /// Velox providers are set up through VeloxParametersViewModel, so the generic setup button
        /// is shown only for other providers that still lack dataset parameters.
        /// </summary>
        public bool IsSetupButtonRequired => !IsVeloxUsed && IsSetupRequired;

        /// <summary>
        /// Reflects the dataset's CanAcquire. AnalyticsDataset_CanAcquireChanged and layer changes
        /// raise its notification.
        /// </summary>
        public bool IsSetup
        {
            get
            {
                var tl = SelectedLayer as ITileLayer;
                return tl != null
                 && AnalyticsService.IsAvailable
                 && tl.GetAnalyticsDataset()
                       .CanAcquire;
            }
        }

        /// <summary>
        /// Set only by UpdateGrainXraySpacingAvailability, based on the current acquisition mode.
        /// </summary>
        public bool IsXRaySpacingNeeded
        {
            get => isXRaySpacingNeeded;
            set
            {
                isXRaySpacingNeeded = value;
                OnPropertyChanged(nameof(IsXRaySpacingNeeded));
            }
        }

        /// <summary>
        /// Set together with IsXRaySpacingNeeded; at least one of the two is true after each
        /// update.
        /// </summary>
        public bool IsGrainSizeNeeded
        {
            get => isGrainSizeNeeded;
            set
            {
                isGrainSizeNeeded = value;
                OnPropertyChanged(nameof(IsGrainSizeNeeded));
            }
        }

        /// <summary>
        /// Becomes false while the selected layer is the layer associated with the running
        /// segmentation wizard workflow.
        /// </summary>
        public bool CanEditMineralogyAcquisitionSettings
        {
            get => canEditMineralogyAcquisitionSettings;
            set
            {
                canEditMineralogyAcquisitionSettings = value;
                OnPropertyChanged(nameof(CanEditMineralogyAcquisitionSettings));
            }
        }

        /// <summary>
        /// This and the following parameter view models stay null until InitializeViewModels runs.
        /// That happens only when a tile layer is selected and integrated acquisition is supported.
        /// </summary>
        public DwellParameterViewModel DwellViewModel { get; private set; }

        public ElementsParameterViewModel ElementsViewModel { get; private set; }

        public AcquisitionModeParameterViewModel AcquisitionModeParameterViewModel { get; private set; }

        public XRaySpacingParameterViewModel XRaySpacingParameterViewModel { get; private set; }

        public DatasetParameterGrainSizeViewModel DatasetParameterGrainSizeViewModel { get; private set; }

        public BseImageParameterViewModel BseImageParameterViewModel { get; private set; }

        public NanominRecipeViewModel NanominRecipeViewModel { get; private set; }

        public MiningTagsViewModel MiningTagsViewModel { get; private set; }
        
        public SegmentationSettingsViewModel SegmentationSettingsViewModel { get; private set; }

        /// <summary>
        /// Assigned only while it is still null, in the constructor or in
        /// UpdateParametersViewModels; this class never replaces or clears it afterwards.
        /// </summary>
        public VeloxParametersViewModel VeloxParametersViewModel { get; private set; }

        /// <summary>
        /// True for a connected provider that implements IVeloxService. Otherwise it is true only
        /// for a provider implementing IFdiService whose CurrentFdiType is Velox. So a disconnected
        /// Velox service that is also an FDI service of Velox type still counts, while a
        /// disconnected plain Velox service does not.
        /// </summary>
        public bool IsVeloxUsed
        {
            get
            {
                if (AnalyticsService?.Current?.ProviderService != null)
                {
                    if (!(AnalyticsService.Current.ProviderService is IVeloxService) ||
                        AnalyticsService.Current.ProviderService.ConnectedStatus != ConnectedStatus.Connected)
                    {
                        return AnalyticsService.Current.ProviderService is IFdiService fdiService && fdiService.CurrentFdiType == FdiType.Velox;
                    }

                    return true;
                }

                return false;
            }
        }

        #endregion

        #region Private properties

        /// <summary>
        /// Each of these service properties resolves its service on every access instead of caching
        /// it.
        /// </summary>
        private ISelectionService SelectionService => AnalyticsServices.Get<ISelectionService>();

        private ILayersManagerService LayerManager => AnalyticsServices.Get<ILayersManagerService>();

        private IAnalyticsService AnalyticsService => AnalyticsServices.Get<IAnalyticsService>();

        private IAnalyticsPlugin AnalyticsPlugin => AnalyticsServices.Get<IAnalyticsPlugin>();

        private IConfigurationService ConfigurationService => AnalyticsServices.Get<IConfigurationService>();

        private IAcquisitionJobDirector JobDirector => AnalyticsServices.Get<IAcquisitionJobDirector>();

        private IAnalyticsLayerDataService analyticsLayerDataService => AnalyticsServices.Get<IAnalyticsLayerDataService>();

        private IMicroscopeManager MicroscopeManager => AnalyticsServices.Get<IMicroscopeManager>();

        private ILicenseService LicenseService => AnalyticsServices.Get<ILicenseService>();

        private IWorkflowService workflowService => AnalyticsServices.Get<IWorkflowService>();

        /// <summary>
        /// When the reference changes, moves the dataset's CanAcquireChanged handler and the
        /// layer's AllTilesAreAcquiredChanged handler from the old layer to the new one. It then
        /// raises the properties that depend on the layer. Dataset handlers are attached or removed
        /// only while analytics is available; non-tile layers get no handlers at all.
        /// </summary>
        private ILayer SelectedLayer
        {
            get => selectedLayer;
            set
            {
                if (selectedLayer != value)
                {
                    if (selectedLayer != null)
                    {
                        ITileLayer tl = selectedLayer as ITileLayer;
                        if (tl != null)
                        {
                            if (AnalyticsService.IsAvailable)
                            {
                                tl.GetAnalyticsDataset()
                                  .CanAcquireChanged -= AnalyticsDataset_CanAcquireChanged;
                            }

                            tl.AllTilesAreAcquiredChanged -= SelectedTileLayer_AllTilesAreAcquiredChanged;
                        }
                    }


                    selectedLayer = value;
                    if (selectedLayer != null)
                    {
                        ITileLayer tl = selectedLayer as ITileLayer;
                        if (tl != null)
                        {
                            if (AnalyticsService.IsAvailable)
                            {
                                tl.GetAnalyticsDataset()
                                  .CanAcquireChanged += AnalyticsDataset_CanAcquireChanged;
                            }

                            tl.AllTilesAreAcquiredChanged += SelectedTileLayer_AllTilesAreAcquiredChanged;
                        }
                    }

                    OnPropertyChanged(nameof(IsSetupRequired));
                    OnPropertyChanged(nameof(IsEdsAcquisitionChecked));
                    OnPropertyChanged(nameof(IsEnabled));
                }
            }
        }

        /// <summary>
        /// Read from the live selection rather than SelectedLayer. Setup and
        /// SetUpdatedValuesToTileSet target this layer.
        /// </summary>
        private ITileLayer CurrentTileLayer => SelectionService.CurrentLayer as ITileLayer;

        private void SelectedTileLayer_AllTilesAreAcquiredChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(IsEnabled));
        }

        private void AnalyticsDataset_CanAcquireChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(IsSetup));
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// SelectedLayer has to be updated first, because UpdateParametersViewModels and the
        /// workflow check both read it.
        /// </summary>
        private void SelectionService_CurrentLayerChanged(object sender, EventArgs e)
        {
            SelectedLayer = SelectionService.CurrentLayer;
            OnPropertyChanged(nameof(IsSetup));
            UpdateParametersViewModels();
            CheckIfCurrentTileLayerIsPartOfSegmentationWizardWorkflow();
        }

        private void Selection_CurrentLayerChanged(object sender, EventArgs e)
        {
            SetupCommand.RaiseCanExecuteChanged();
        }

        private void ProviderService_ConnectedStatusHintChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(Hint));
        }

        /// <summary>
        /// A status change can switch Velox on or off, change whether setup is needed, and change
        /// whether SetupCommand may run, so all of these are refreshed together.
        /// </summary>
        private void ProviderService_ConnectedStatusChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(Hint));
            OnPropertyChanged(nameof(IsSetupRequired));
            Log.Info($"Setup button hint changed to {Hint}");
            OnPropertyChanged(nameof(IsEdsAcquisitionChecked));
            OnPropertyChanged(nameof(IsVeloxUsed));
            OnPropertyChanged(nameof(IsSetupButtonRequired));

            UpdateParametersViewModels();
            SetupCommand.RaiseCanExecuteChanged();
            CheckIfCurrentTileLayerIsPartOfSegmentationWizardWorkflow();
        }

        /// <summary>
        /// A new SetupResult from the Velox panel becomes previousSetupResult and is applied to the
        /// tile sets immediately. Every property change is then forwarded under the name
        /// VeloxParametersViewModel, which is one of the names the validation rule lists as a
        /// dependency.
        /// </summary>
        private void VeloxParametersViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(SetupTab.VeloxParameters.VeloxParametersViewModel.SetupResult))
            {
                previousSetupResult = VeloxParametersViewModel.SetupResult;
                SetUpdatedValuesToTileSet(VeloxParametersViewModel.SetupResult);
            }

            OnPropertyChanged(nameof(VeloxParametersViewModel));
        }

        #endregion

        #region Job director events

        /// <summary>
        /// A job starting, pausing or ending can change whether the selected layer is locked by a
        /// job.
        /// </summary>
        private void JobDirector_CurrentJobChanged(object sender, CurrentJobChangedEventArgs e)
        {
            OnPropertyChanged(nameof(IsEnabled));
        }

        #endregion

        #region WorkflowService events

        private void WorkflowService_WorkflowStarted(object sender, EventArgs e)
        {
            CheckIfCurrentTileLayerIsPartOfSegmentationWizardWorkflow();
        }

        private void WorkflowService_WorkflowEnded(object sender, EventArgs e)
        {
            CheckIfCurrentTileLayerIsPartOfSegmentationWizardWorkflow();
        }

        #endregion

        #region Validation

        /// <summary>
        /// The rule passes unless Velox is used, the tab is enabled and EDS is checked. In that
        /// case it fails on a blocking resolution error, a dwell time error or a detector error.
        /// For example, a non-blocking resolution error with no other errors still passes.
        /// </summary>
        private void CreateValidationRules()
        {
            Rules.Add(nameof(VeloxParametersViewModel),
                      new[]
                      {
                          nameof(IsVeloxUsed), nameof(VeloxParametersViewModel),
                          nameof(IsEnabled), nameof(IsEdsAcquisitionChecked)
                      },
                      () => VeloxParametersViewModel.ErrorMessage,
                      () =>
                      {
                          if (IsVeloxUsed && IsEnabled && IsEdsAcquisitionChecked)
                          {
                              if (VeloxParametersViewModel == null)
                              {
                                  return true;
                              }

                              return (VeloxParametersViewModel.ResolutionError == null
                                   || VeloxParametersViewModel.ResolutionError.IsNotBlocking)
                                  && !VeloxParametersViewModel.HasDwellTimeError
                                  && !VeloxParametersViewModel.HasDetectorError;
                          }

                          return true;
                      });
        }

        #endregion

        #region Command bindings

        /// <summary>
        /// Goes through the setter, so a declined resolution warning leaves the getter false. In
        /// that case the Velox setup below is skipped.
        /// </summary>
        private void ToggleIsAcquisitionAllowed()
        {
            IsEdsAcquisitionChecked = !IsEdsAcquisitionChecked;
            if (IsVeloxUsed && IsEdsAcquisitionChecked)
            {
                // Runs only after the flag is actually on, so the Velox setup sees acquisition
                // enabled.
                VeloxParametersViewModel.Setup(changeResolution: true);
            }
        }

        /// <summary>
        /// Requires a connected provider and a selected tile layer whose dataset exists and reports
        /// CanSetup.
        /// </summary>
        private bool CanSetup()
        {
            return AnalyticsService.IsAvailable
                && AnalyticsService.Current.ProviderService.ConnectedStatus == ConnectedStatus.Connected
                && SelectionService.CurrentLayer is ITileLayer
                && SelectionService.CurrentLayer?.GetAnalyticsDataset() != null
                && SelectionService.CurrentLayer.GetAnalyticsDataset().CanSetup;
        }

        /// <summary>
        /// After the confirmation dialog, a null setup result or a cancelled missing-parameters
        /// dialog resets the dataset. A complete result replaces previousSetupResult and is
        /// applied.
        /// </summary>
        private void Setup()
        {
            IAnalyticsDataset analyticsDataset = CurrentTileLayer.GetAnalyticsDataset();
            SetupDialogViewModel vm = new SetupDialogViewModel();

            vm.ShowDialog();

            if (vm.Result == MessageDialog.Result.Ok)
            {
                // The dataset produces the setup result here; a null result counts as failure and
                // the dataset is reset.
                var setupResult = analyticsDataset.Setup();

                if (setupResult == null)
                {
                    analyticsDataset.Reset();
                    return;
                }

                // Either resolution dimension missing routes through the missing-parameters dialog
                // instead of applying the result directly.
                if (!setupResult.ResolutionHeight.HasValue || !setupResult.ResolutionWidth.HasValue)
                {
                    // Missing dimensions are pre-filled from the previous setup. For example, a
                    // result with width 1024 and no height, after a previous height of 768, opens
                    // the dialog showing 1024 by 768.
                    var missingSetupParametersViewModel = new MissingSetupParametersViewModel
                                                          {
                                                              ResolutionHeight = setupResult.ResolutionHeight ??
                                                                                 previousSetupResult
                                                                                     .ResolutionHeight,
                                                              ResolutionWidth = setupResult.ResolutionWidth ??
                                                                                previousSetupResult
                                                                                    .ResolutionWidth
                                                          };
                    missingSetupParametersViewModel.ShowDialog();
                    if (missingSetupParametersViewModel.Result == MessageDialog.Result.Ok)
                    {
                        if (missingSetupParametersViewModel.ResolutionWidth != null)
                        {
                            setupResult.ResolutionWidth = missingSetupParametersViewModel.ResolutionWidth.Value;
                            // Here previousSetupResult is updated field by field rather than
                            // replaced, so it keeps any values the new result lacks.
                            previousSetupResult.ResolutionWidth = setupResult.ResolutionWidth;
                        }

                        if (missingSetupParametersViewModel.ResolutionHeight != null)
                        {
                            setupResult.ResolutionHeight = missingSetupParametersViewModel.ResolutionHeight.Value;
                            previousSetupResult.ResolutionHeight = setupResult.ResolutionHeight;
                        }

                        SetUpdatedValuesToTileSet(setupResult);
                    }
                    else
                    {
                        analyticsDataset.Reset();
                    }
                }
                else
                {
                    previousSetupResult = setupResult;
                    SetUpdatedValuesToTileSet(setupResult);
                }
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Does nothing while EDS is checked and the provider supports integrated acquisition.
        /// Otherwise it updates the current layer when EDS is checked, then the other EDS layers,
        /// and finally writes the checked state back to the selected dataset.
        /// </summary>
        void SetUpdatedValuesToTileSet(IAnalyticsSetupResult setupResult)
        {
            bool integratedMode = AnalyticsService?.Current != null && AnalyticsService.Current.IntegratedAcquistionSupported &&
                                  IsEdsAcquisitionChecked;
            if (integratedMode)
            {
                return;
            }

            if (IsEdsAcquisitionChecked)
            {
                AnalyticsService.UpdateTileLayer(CurrentTileLayer, setupResult);
            }

            UpdateOtherEdsTileSets(setupResult);
            var tl = SelectedLayer as ITileLayer;
            if (tl != null
             && AnalyticsService.IsAvailable
             && AnalyticsService.Current != null)
            {
                tl.GetAnalyticsDataset()
                  .IsAcquisitionEnabled = IsEdsAcquisitionChecked;
            }
        }

        /// <summary>
        /// Only providers without queuing need one shared setup across layers. Layers are first
        /// collected, then each one without acquired tiles gets the result. The selected layer is
        /// not excluded, so it is included whenever it qualifies.
        /// </summary>
        private void UpdateOtherEdsTileSets(IAnalyticsSetupResult setupResult)
        {
            if (AnalyticsService.Current != null && !AnalyticsService.Current.ProviderService.IsQueuingSupported)
            {
                List<ITileLayer> tileLayers = new List<ITileLayer>();
                var layers = MapsServices.GetService<ILayersManagerService>().GetAllLayers();
                foreach (var layer in layers)
                {
                    if (layer is ITileLayer tileLayer
                     && AnalyticsService.IsAvailable
                     && AnalyticsService.AnalyticsAvailableForLayer(tileLayer) &&
                        tileLayer.GetAnalyticsDataset()
                                 .IsAcquisitionEnabled)
                    {
                        tileLayers.Add(tileLayer);
                    }
                }

                foreach (var tl in tileLayers)
                {
                    if (!tl.HasAcquiredTiles)
                    {
                        AnalyticsService.UpdateTileLayer(tl, setupResult);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false when analytics is unavailable. Without queuing, if any EDS-enabled layer
        /// still has unacquired tiles, the selected layer's tile pixel size is compared with the
        /// first such layer. A mismatch, for example 512x512 against 1024x768, shows an OK/Cancel
        /// warning, and Cancel returns false. Every other case returns true.
        /// </summary>
        private bool ResolutionMatchesOtherEdsTileSets(IAnalyticsSetupResult setupResult)
        {
            if (!AnalyticsService.IsAvailable)
            {
                return false;
            }

            // A null layer manager leaves tileLayers null, which the following check treats as no
            // layers.
            var tileLayers = LayerManager?.GetAllLayers()
                                         .Where(
                                                layer => layer is ITileLayer tileLayer
                                                      && tileLayer.GetAnalyticsDataset().IsAcquisitionEnabled
                                                      && !tileLayer.AllTilesAreAcquired)
                                         .Select(layer => layer as ITileLayer)
                                         .ToList();

            if (!AnalyticsService.Current.ProviderService.IsQueuingSupported &&
                (tileLayers?.Any() ?? false))
            {
                var tl = tileLayers.First();
                var thisTileLayer = SelectedLayer as ITileLayer;
                if (thisTileLayer.TilePixelWidth != tl.TilePixelWidth ||
                    thisTileLayer.TilePixelHeight != tl.TilePixelHeight)
                {
                    // The message quotes the passed setup result's resolution, not the other
                    // layer's tile size.
                    var warning = MapsServices.GetService<IDialogService>().ShowMessage(
                                                                                        "Analytics Setup",
                                                                                        "Enabling EDS acquisition for this tile set will update its "
                                                                                      + string.Format(
                                                                                                      "resolution to {0}x{1} in order to match other ",
                                                                                                      setupResult
                                                                                                          .ResolutionWidth,
                                                                                                      setupResult
                                                                                                          .ResolutionHeight)
                                                                                      + "EDS acquisition tile sets already set up. This may change the size of your tile set. You can change these after by running setup again.",
                                                                                        MessageDialog.ButtonPreset
                                                                                                     .OkCancel,
                                                                                        MessageDialog.DialogIcon
                                                                                                     .Warning);
                    if (warning == MessageDialog.Result.Ok)
                    {
                        // After the user accepts, this layer takes the other tile set's tile size
                        // and resolution, then the shared setup result, before acquisition is
                        // enabled.
                        thisTileLayer.TileHfw = tl.TileHfw;
                        thisTileLayer.TilePixelWidth = tl.TilePixelWidth;
                        thisTileLayer.TilePixelHeight = tl.TilePixelHeight;
                        AnalyticsService.UpdateTileLayer(thisTileLayer, setupResult);
                        return true;
                    }

                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Sub view models are prepared only for a selected tile layer when integrated acquisition
        /// is supported. The Velox view model is created independently, the first time Velox is
        /// seen in use.
        /// </summary>
        private void UpdateParametersViewModels()
        {
            if (AnalyticsService.IsAvailable)
            {
                var tl = SelectedLayer as ITileLayer;
                if (tl != null && AnalyticsService.Current.IntegratedAcquistionSupported)
                {
                    InitializeViewModels();
                    var analyticsDataset = tl.GetAnalyticsDataset();
                    RefreshParameterViewModels(analyticsDataset);
                }

                if (IsVeloxUsed && VeloxParametersViewModel == null)
                {
                    VeloxParametersViewModel =
                        new VeloxParametersViewModel(MicroscopeManager, SelectionService);
                    VeloxParametersViewModel.PropertyChanged += VeloxParametersViewModel_PropertyChanged;
                    OnPropertyChanged(nameof(VeloxParametersViewModel));
                }
            }
        }

        /// <summary>
        /// Each sub view model is pointed at its parameter of the given dataset. The grain and
        /// spacing flags are recomputed right after the acquisition mode is watched, so they match
        /// the new layer without waiting for AcquisitionModeChanged.
        /// </summary>
        private void RefreshParameterViewModels(IAnalyticsDataset dataset)
        {
            var parameters = dataset.DatasetParameters;
            DwellViewModel.StartWatching(parameters.DwellTime);
            ElementsViewModel.StartWatching(parameters.Elements);
            AcquisitionModeParameterViewModel.StartWatching(parameters.AcquisitionMode, 
                                                            analyticsLayerDataService
                                                               .GetLayerData(SelectedLayer));
            XRaySpacingParameterViewModel.StartWatching(parameters.XRaySpacing);
            DatasetParameterGrainSizeViewModel.StartWatching(parameters.GrainSize);
            BseImageParameterViewModel.StartWatching(parameters.BseThreshold);
            NanominRecipeViewModel.StartWatching(dataset);
            UpdateGrainXraySpacingAvailability(null, EventArgs.Empty);
            MiningTagsViewModel.StartWatching(analyticsLayerDataService.GetLayerData(SelectedLayer));
            SegmentationSettingsViewModel.StartWatching(dataset);
        }

        /// <summary>
        /// The flag guards against rebuilding the view models, so the AcquisitionModeChanged
        /// handler is attached only once. Each assignment raises its own notification so bindings
        /// pick up the new instance.
        /// </summary>
        private void InitializeViewModels()
        {
            if (viewModelsInitialized)
            {
                return;
            }

            DwellViewModel = new DwellParameterViewModel();
            OnPropertyChanged(nameof(DwellViewModel));

            ElementsViewModel = new ElementsParameterViewModel();
            OnPropertyChanged(nameof(ElementsViewModel));

            AcquisitionModeParameterViewModel = new AcquisitionModeParameterViewModel();
            AcquisitionModeParameterViewModel.AcquisitionModeChanged += UpdateGrainXraySpacingAvailability;
            OnPropertyChanged(nameof(AcquisitionModeParameterViewModel));

            XRaySpacingParameterViewModel = new XRaySpacingParameterViewModel();
            OnPropertyChanged(nameof(XRaySpacingParameterViewModel));

            DatasetParameterGrainSizeViewModel = new DatasetParameterGrainSizeViewModel();
            OnPropertyChanged(nameof(DatasetParameterGrainSizeViewModel));

            BseImageParameterViewModel = new BseImageParameterViewModel();
            OnPropertyChanged(nameof(BseImageParameterViewModel));

            NanominRecipeViewModel = new NanominRecipeViewModel();
            OnPropertyChanged(nameof(NanominRecipeViewModel));

            MiningTagsViewModel = new MiningTagsViewModel();
            OnPropertyChanged(nameof(MiningTagsViewModel));

            SegmentationSettingsViewModel = new SegmentationSettingsViewModel();
            OnPropertyChanged(nameof(SegmentationSettingsViewModel));

            viewModelsInitialized = true;
        }

        /// <summary>
        /// Matching is case-insensitive, and "grid" is tested first. A mode containing "grid" needs
        /// only x-ray spacing, one containing "centroid" needs only grain size, and any other mode
        /// needs both. For example, "Centroid" gives grain size only.
        /// </summary>
        private void UpdateGrainXraySpacingAvailability(object sender, EventArgs e)
        {
            if (AcquisitionModeParameterViewModel.AcquisitionMode.ToLower().Contains("grid"))
            {
                IsXRaySpacingNeeded = true;
                IsGrainSizeNeeded = false;
            } else if (AcquisitionModeParameterViewModel.AcquisitionMode.ToLower().Contains("centroid"))
            {
                IsXRaySpacingNeeded = false;
                IsGrainSizeNeeded = true;
            }
            else
            {
                IsXRaySpacingNeeded = true;
                IsGrainSizeNeeded = true;
            }
        }

        private void CheckIfCurrentTileLayerIsPartOfSegmentationWizardWorkflow()
        {
            // The comparison is by object reference, so only the same layer instance counts as
            // part of the workflow.
            if (selectedLayer is ITileLayer tileLayer && workflowService.CurrentWorkflow is SegmentationWizardWorkflow segmentationWizardWorkflow)
            {
                if (segmentationWizardWorkflow.AssociatedTileLayer == tileLayer)
                {
                    CanEditMineralogyAcquisitionSettings = false;
                    return;
                }
            }
            CanEditMineralogyAcquisitionSettings = true;
        }

        #endregion

        #region Private fields


        /// <summary>
        /// Backing field for SelectedLayer. IsEnabled and the workflow check read it directly.
        /// </summary>
        private ILayer selectedLayer;
        /// <summary>
        /// The provider service the connection-status handlers are attached to.
        /// </summary>
        private IAnalyticsProviderService providerService;
        /// <summary>
        /// Starts as an empty result rather than null, so the null-coalescing reads and the field
        /// writes in Setup need no null check.
        /// </summary>
        private IAnalyticsSetupResult previousSetupResult = new PublicServices.AnalyticsProvider.Dataset.AnalyticsSetupResult();
        private bool isXRaySpacingNeeded = false;
        private bool isGrainSizeNeeded = false;
        /// <summary>
        /// Stays false until the first run of the segmentation workflow check.
        /// </summary>
        private bool canEditMineralogyAcquisitionSettings = false;
        /// <summary>
        /// Set once by InitializeViewModels and never cleared.
        /// </summary>
        private bool viewModelsInitialized = false;

        #endregion
    }
}
