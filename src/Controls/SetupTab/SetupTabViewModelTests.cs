/*
 * Tests SetupTabViewModel through two static lookups, AnalyticsServices and MapsServices, whose
 * location providers the constructor points at thread-static fields. Setup fills those fields with
 * Rhino Mocks stubs, wires every service the view model resolves, and only then builds a fresh
 * view model. Most tests drive it by raising CurrentLayerChanged on the selection stub, then
 * reading or setting its properties. The last four tests replace the fields with a real
 * ServiceLocator and ServiceContainer inside a disposable SetupTabHost. TearDown nulls the static
 * fields so no stub outlives its test.
 */
using System;
using System.Collections.Generic;
using Rhino.Mocks;
using Maps.Plugins.Interfaces;
using NUnit.Framework;
using Fei.Applications.Perseus.Base.Types;
using Fei.Types;
using Maps.Analytics.Plugin.Services;
using Maps.Analytics.Plugin.Services.FdiService;
using Maps.Common.Extensions;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.AnalyticsService;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset;
using Maps.Plugins.Interfaces.Services.ConfigurationService;
using Maps.Plugins.Interfaces.Services.DialogFactoryService;
using MessageDialog = Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.MessageDialog;
using Maps.Plugins.Interfaces.Services.DialogService;
using Maps.Plugins.Interfaces.Services.ServiceLocator;
using Maps.Analytics.Plugin.Services.ConfigurationService;
using Maps.Common.PerseusBase;
using Maps.Common.Services;
using Maps.Common.Services.ServiceContainer;
using Fdi.Interface;
using FluentAssertions;
using Maps.Analytics.Plugin.Common;
using Maps.Analytics.Plugin.Controls.SetupTab.VeloxParameters;
using Maps.Plugins.Services.AnalyticsService;

namespace Maps.Analytics.Plugin.Controls.SetupTab
{
    [TestFixture]
    public class SetupTabViewModelTests
    {
        /// <summary>
        /// ThreadStatic gives each test thread its own copy. The provider lambdas read the field on
        /// every lookup, so assigning it in Setup or JoinStandInHost redirects all later lookups
        /// without registering the provider again.
        /// </summary>
        [ThreadStatic] private static IPluginsServiceLocator serviceLocatorStub;
        [ThreadStatic] private static IServiceContainer serviceContainerStub;
        /// <summary>
        /// Returned from the stubbed IConfigurationService.Configuration, so a test can set
        /// defaults such as DefaultAdditiveOpacity that the view model then reads.
        /// </summary>
        [ThreadStatic] private static Configuration configStub;
        private SetupTabViewModel setupTabViewModel;
        private ISelectionService selectionService;
        private IAnalyticsService analyticsService;
        private ILayersManagerService layerManager;
        private IDialogFactoryService dialogFactoryService;
        private ITileLayer tileLayer;
        private IFdiService fdiService;
        private IDialogService dialogService;
        /// <summary>
        /// The locator hands out this stub, while the container hands out the local jobDirector
        /// created in Setup, so the two lookup paths return different objects.
        /// </summary>
        private IJobDirector jobDirectorStub;
        private IConfigurationProvider configurationProvider;

        /// <summary>
        /// The providers are lambdas, not captured values, so registering them once per fixture
        /// instance is enough even though Setup and TearDown replace the fields.
        /// </summary>
        public SetupTabViewModelTests()
        {
            AnalyticsServices.SetLocationProvider(() => serviceLocatorStub);
            MapsServices.SetLocationProvider(() => serviceContainerStub);
        }

        [SetUp]
        public void Setup()
        {
            // Every stub must exist before the Stub calls below configure it, and before the view
            // model is constructed at the end of Setup.
            serviceLocatorStub = MockRepository.GenerateStub<IPluginsServiceLocator>();
            serviceContainerStub = MockRepository.GenerateStub<IServiceContainer>();
            selectionService = MockRepository.GenerateStub<ISelectionService>();
            dialogFactoryService = MockRepository.GenerateStub<IDialogFactoryService>();
            layerManager = MockRepository.GenerateStub<ILayersManagerService>();
            var jobDirector = MockRepository.GenerateStub<IJobDirector>();
            fdiService = MockRepository.GenerateStub<IFdiService>();
            var analyticsProvider = MockRepository.GenerateStub<IAnalyticsProvider>();
            tileLayer = MockRepository.GenerateStub<ITileLayer>();
            analyticsService = MockRepository.GenerateStub<IAnalyticsService>();
            dialogService = MockRepository.GenerateStub<IDialogService>();
            jobDirectorStub = MockRepository.GenerateStub<IJobDirector>();
            configurationProvider = MockRepository.GenerateStub<IConfigurationProvider>();

            var configurationService = MockRepository.GenerateStub<IConfigurationService>();
            serviceLocatorStub.Stub(i => i.GetService<IConfigurationService>()).Return(configurationService);
            configStub = MockRepository.GenerateStub<Configuration>();
            configurationService.Stub(i => i.Configuration).Return(configStub);
            // Chains analyticsService.Current to analyticsProvider and its ProviderService to
            // fdiService. The FDI stub is therefore reachable both directly and through the
            // current provider, which the ConnectedStatusChanged test relies on.
            analyticsService.Stub(i => i.Current).Return(analyticsProvider);
            analyticsProvider.Stub(i => i.ProviderService).Return(fdiService);
            serviceLocatorStub.Stub(i => i.GetService<IDialogFactoryService>()).Return(dialogFactoryService);
            serviceLocatorStub.Stub(i => i.GetService<IFdiService>()).Return(fdiService);
            serviceLocatorStub.Stub(i => i.GetService<ISelectionService>()).Return(selectionService);
            serviceLocatorStub.Stub(i => i.GetService<IAnalyticsProvider>()).Return(analyticsProvider);
            serviceLocatorStub.Stub(i => i.GetService<IAnalyticsService>()).Return(analyticsService);
            serviceLocatorStub.Stub(i => i.GetService<IJobDirector>()).Return(jobDirectorStub);
            // These two stubs are created inline and not kept in fields, so no test can configure
            // them; they only keep the lookups from returning null.
            serviceLocatorStub.Stub(i => i.GetService<IAcquisitionJobDirector>()).Return(MockRepository.GenerateStub<IAcquisitionJobDirector>());
            serviceLocatorStub.Stub(i => i.GetService<IWorkflowService>()).Return(MockRepository.GenerateStub<IWorkflowService>());

            // The container and the locator are stubbed separately; a service the view model
            // fetches through MapsServices must be registered here, not on serviceLocatorStub.
            serviceContainerStub.Stub(i => i.GetService<IJobDirector>()).Return(jobDirector);
            serviceContainerStub.Stub(i => i.GetService<IAnalyticsService>()).Return(analyticsService);
            serviceContainerStub.Stub(i => i.GetService<IDialogService>()).Return(dialogService);
            serviceContainerStub.Stub(i => i.GetService<IConfigurationProvider>()).Return(configurationProvider);

            // Constructed last so everything it resolves in its constructor is already stubbed.
            // The tests below raise events after this point and expect the view model to react, so
            // it must have subscribed here.
            setupTabViewModel = new SetupTabViewModel();
        }

        [TearDown]
        public void TearDown()
        {
            // Only the static fields and a few instance fields are cleared. The other instance
            // fields are simply overwritten by the next Setup.
            serviceLocatorStub = null;
            serviceContainerStub = null;
            setupTabViewModel = null;
            fdiService = null;
            dialogService = null;
            configStub = null;
        }

        [Test]
        public void InitialIsSetupStateIsFalse()
        {
            // No layer-change event has been raised yet, so nothing has been set up.
            Assert.IsFalse(setupTabViewModel.IsSetup);
        }

        [Test]
        public void IsSetupStateIsTrueOnTileLayer()
        {
            var dataSet = MockRepository.GenerateStub<IAnalyticsDataset>();

            selectionService.Stub(i => i.CurrentLayer).Return(tileLayer);
            dataSet.Stub(s => s.CanAcquire).Return(true);
            analyticsService.Stub(s => s.IsAvailable).Return(true);
            // analyticsService.Current returns analyticsProvider, so this stubs GetDataset on that
            // provider for any tile layer and any configuration provider.
            analyticsService.Current.Stub(s => s.GetDataset(Arg<ITileLayer>.Is.Anything, Arg<IConfigurationProvider>.Is.Anything)).Return(dataSet);

            // Rhino Mocks' Raise form: the "+= null" expression only names the event, and the
            // handlers the view model attached are invoked with these sender and args.
            selectionService.Raise(s => s.CurrentLayerChanged += null, selectionService, EventArgs.Empty);
            Assert.IsTrue(setupTabViewModel.IsSetup);
        }

        /// <summary>
        /// A status change of the provider present when the view model was built refreshes the
        /// hint and the setup button.
        /// </summary>
        [Test]
        public void ConnectedStatusChanged_ProviderPresentAtConstruction_RaisesHintAndSetupButton()
        {
            var raised = new List<string>();
            // Records every property name raised, so the assertion can look for several
            // notifications from a single event.
            setupTabViewModel.PropertyChanged += (s, e) => raised.Add(e.PropertyName);

            fdiService.Raise(f => f.ConnectedStatusChanged += null, fdiService, EventArgs.Empty);

            // Contain with an array passes when both names appear in any order, even if other
            // properties were raised too.
            raised.Should().Contain(new[] { nameof(SetupTabViewModel.Hint), nameof(SetupTabViewModel.IsSetupButtonRequired) });
        }

        [Test]
        public void EnableEDSAcquisition_NoAnalyticsService_NoEnabled()
        {
            // No layer was selected and the service reports unavailable. The setter is expected to
            // leave the flag unset, so the getter still returns false.
            analyticsService.Stub(a => a.IsAvailable).Return(false);
            setupTabViewModel.IsEdsAcquisitionChecked = true;
            Assert.IsFalse(setupTabViewModel.IsEdsAcquisitionChecked, "Without analytics service being available, eds acquisition should never be enabled.");
        }

        [Test]
        public void EnableEDSAcquisition_QueuingEnabled_Enabled()
        {
            analyticsService.Stub(a => a.IsAvailable).Return(true);

            var fdi = MockRepository.GenerateStub<IFdi>();
            fdi.Stub(f => f.IsQueuingSupported).Return(true);
            fdiService.Stub(fs => fs.Fdi).Return(fdi);
            // Stubbed with the value read from fdi right now (true), not forwarded on each call.
            fdiService.Stub(fs => fs.IsQueuingSupported).Return(fdi.IsQueuingSupported);

            var dataSet = MockRepository.GenerateStub<IAnalyticsDataset>();

            selectionService.Stub(i => i.CurrentLayer).Return(tileLayer);
            // On a Rhino stub, properties act as plain storage, so setting false here is what the
            // view model reads back; the box therefore starts unchecked, as asserted below.
            dataSet.IsAcquisitionEnabled = false;
            analyticsService.Current.Stub(s => s.GetDataset(Arg<ITileLayer>.Is.Anything, Arg<IConfigurationProvider>.Is.Anything)).Return(dataSet);
            // Repeats the stub from the top of the test; both return true, so it doesn't matter
            // which one Rhino Mocks applies.
            analyticsService.Stub(s => s.IsAvailable).Return(true);

            selectionService.Raise(s => s.CurrentLayerChanged += null, selectionService, EventArgs.Empty);

            Assert.IsFalse(setupTabViewModel.IsEdsAcquisitionChecked);
            setupTabViewModel.IsEdsAcquisitionChecked = true;
            Assert.IsTrue(setupTabViewModel.IsEdsAcquisitionChecked, "Current fdi supports queueing so enabled tile set for EDS should work");
        }

        [Test]
        public void EnableEDSAcquisition_AdditiveOpacitySet()
        {
            analyticsService.Stub(a => a.IsAvailable).Return(true);

            var fdi = MockRepository.GenerateStub<IFdi>();
            fdi.Stub(f => f.IsQueuingSupported).Return(true);
            fdiService.Stub(fs => fs.Fdi).Return(fdi);
            fdiService.Stub(fs => fs.IsQueuingSupported).Return(fdi.IsQueuingSupported);

            // Enabling acquisition is expected to copy this 0.2 default onto
            // tileLayer.AdditiveOpacity.
            configStub.DefaultAdditiveOpacity = 0.2;

            var dataSet = MockRepository.GenerateStub<IAnalyticsDataset>();

            selectionService.Stub(i => i.CurrentLayer).Return(tileLayer);
            dataSet.IsAcquisitionEnabled = false;
            analyticsService.Current.Stub(s => s.GetDataset(Arg<ITileLayer>.Is.Anything, Arg<IConfigurationProvider>.Is.Anything)).Return(dataSet);
            analyticsService.Stub(s => s.IsAvailable).Return(true);

            selectionService.Raise(s => s.CurrentLayerChanged += null, selectionService, EventArgs.Empty);

            setupTabViewModel.IsEdsAcquisitionChecked = true;

            // The opacity is checked on the layer itself, not on the dataset.
            Assert.AreEqual(0.2, tileLayer.AdditiveOpacity, "tileLayer.AdditiveOpacity was not set when analytics acquisition enabled.");
        }

        [Test]
        public void EnableEDSAcquisition_QueuingNotEnabled_OnlyEdsLayer_Enabled()
        {
            analyticsService.Stub(a => a.IsAvailable).Return(true);

            var fdi = MockRepository.GenerateStub<IFdi>();
            fdi.Stub(f => f.IsQueuingSupported).Return(false);
            fdiService.Stub(fs => fs.Fdi).Return(fdi);
            fdiService.Stub(fs => fs.IsQueuingSupported).Return(fdi.IsQueuingSupported);

            var dataSet = MockRepository.GenerateStub<IAnalyticsDataset>();

            selectionService.Stub(i => i.CurrentLayer).Return(tileLayer);
            dataSet.IsAcquisitionEnabled = false;
            analyticsService.Current.Stub(s => s.GetDataset(Arg<ITileLayer>.Is.Anything, Arg<IConfigurationProvider>.Is.Anything)).Return(dataSet);

            selectionService.Raise(s => s.CurrentLayerChanged += null, selectionService, EventArgs.Empty);

            Assert.IsFalse(setupTabViewModel.IsEdsAcquisitionChecked);

            // The layer manager is registered only after the layer change and lists just the
            // current tile layer. With no other tile set to compare against, enabling succeeds
            // without a prompt even though queuing is off.
            layerManager.Stub(lm => lm.GetAllLayers()).Return(new List<ILayer>() { tileLayer });
            serviceLocatorStub.Stub(s => s.GetService<ILayersManagerService>()).Return(layerManager);
            setupTabViewModel.IsEdsAcquisitionChecked = true;

            Assert.IsTrue(setupTabViewModel.IsEdsAcquisitionChecked, "Current fdi supports queueing so enabled tile set for EDS should work");
        }

        [Test]
        public void EnableEDSAcquisition_QueuingNotEnabled_SecondEdsLayerSelected_PromptWarning_Accepted_PropertiesCopied_Enabled()
        {
            // These 20 µm and 20×20 px values differ from the 10 µm and 10×10 px the helper gives
            // tileLayer, so a copy from the other tile set shows up in the asserts.
            var expectedHfw = Length.FromMicrometers(20d);
            int expectedWidth = 20;
            int expectedHeight = 20;
            MockEdsTilesetsQueuing(expectedHfw, expectedWidth, expectedHeight, MessageDialog.Result.Ok);
            Assert.IsTrue(setupTabViewModel.IsEdsAcquisitionChecked, "User accepted linking parameters, EDS acquisition should be enabled");
            Assert.AreEqual(expectedHfw, tileLayer.TileHfw.ToBaseType(), "tile HFW was supposed to be copied but wasn't");
            Assert.AreEqual(expectedWidth, tileLayer.TilePixelWidth,
                            "resolution width was supposed to be copied but wasn't");
            Assert.AreEqual(expectedHeight, tileLayer.TilePixelHeight,
                            "resolution height supposed to be copied but wasn't");
        }

        [Test]
        public void EnableEDSAcquisition_QueuingNotEnabled_SecondEdsLayerSelected_PromptWarning_Rejected_PropertiesNotCopied_Disabled()
        {
            // 15 µm and 15×15 px differ from the layer's 10 µm and 10×10 px start, so AreNotEqual
            // confirms the layer kept its own values after Cancel.
            var expectedHfw = Length.FromMicrometers(15d);
            int expectedWidth = 15;
            int expectedHeight = 15;
            MockEdsTilesetsQueuing(expectedHfw, expectedWidth, expectedHeight, MessageDialog.Result.Cancel);
            Assert.IsFalse(setupTabViewModel.IsEdsAcquisitionChecked, "User canceled out of linking parameters, EDS acquisition should not be enabled.");
            Assert.AreNotEqual(expectedHfw, tileLayer.TileHfw.ToBaseType(), "tile HFW was not supposed to be copied but wasn't");
            Assert.AreNotEqual(expectedWidth, tileLayer.TilePixelWidth,
                            "resolution width was not supposed to be copied but wasn't");
            Assert.AreNotEqual(expectedHeight, tileLayer.TilePixelHeight,
                            "resolution height not supposed to be copied but wasn't");
        }

        /// <summary>
        /// Builds a case without queuing. The current tile layer starts at 10 µm and 10×10 px, with
        /// acquisition off. A second tile layer carries the given HFW and resolution, has
        /// acquisition already on and not all tiles acquired. The dialog returns dialogAction. The
        /// helper then checks the box, leaving the asserts to the caller.
        /// </summary>
        private void MockEdsTilesetsQueuing(Length expectedHfw, int expectedWidth, int expectedHeight, MessageDialog.Result dialogAction)
        {
            analyticsService.Stub(a => a.IsAvailable).Return(true);

            var fdi = MockRepository.GenerateStub<IFdi>();
            fdi.Stub(f => f.IsQueuingSupported).Return(false);
            fdiService.Stub(fs => fs.Fdi).Return(fdi);
            fdiService.Stub(fs => fs.IsQueuingSupported).Return(fdi.IsQueuingSupported);

            // Parameters are converted to the plugin's Length type here and back with ToBaseType
            // in the asserts, so they compare as Length values.
            tileLayer.TileHfw = Length.FromMicrometers(10).ToPluginType();
            tileLayer.TilePixelWidth = 10;
            tileLayer.TilePixelHeight = 10;

            var dataSet = MockRepository.GenerateStub<IAnalyticsDataset>();

            selectionService.Stub(i => i.CurrentLayer).Return(tileLayer);
            dataSet.IsAcquisitionEnabled = false;
            // Unlike the other tests, this matches exact arguments, so each layer maps to its own
            // dataset. The view model must pass the same configurationProvider instance the
            // container returns, or GetDataset returns null.
            analyticsService.Current.Stub(s => s.GetDataset(tileLayer, configurationProvider)).Return(dataSet);

            selectionService.Raise(s => s.CurrentLayerChanged += null, selectionService, EventArgs.Empty);

            Assert.IsFalse(setupTabViewModel.IsEdsAcquisitionChecked);
            var previousEdsTileSet = MockRepository.GenerateStub<ITileLayer>();
            previousEdsTileSet.TileHfw = expectedHfw.ToPluginType();
            previousEdsTileSet.TilePixelWidth = expectedWidth;
            previousEdsTileSet.TilePixelHeight = expectedHeight;
            // False marks the earlier tile set as still pending, so its parameters count as a
            // conflict for the new one.
            previousEdsTileSet.Stub(pts => pts.AllTilesAreAcquired).Return(false);
            var previousEdsDataset = MockRepository.GenerateStub<IAnalyticsDataset>();
            // Acquisition already on for the earlier set is what makes it a second EDS tile set.
            previousEdsDataset.IsAcquisitionEnabled = true;
            analyticsService.Current.Stub(s => s.GetDataset(previousEdsTileSet, configurationProvider)).Return(previousEdsDataset);
            layerManager.Stub(lm => lm.GetAllLayers()).Return(new List<ILayer>() { tileLayer, previousEdsTileSet });
            serviceLocatorStub.Stub(s => s.GetService<ILayersManagerService>()).Return(layerManager);

            // Any ShowMessage call, whatever its text, buttons or icon, returns dialogAction. Ok
            // lets the parameters be copied and acquisition enabled; Cancel leaves both unchanged.
            dialogService.Stub(ds => ds.ShowMessage(Arg<string>.Is.Anything, Arg<string>.Is.Anything, Arg<MessageDialog.ButtonPreset>.Is.Anything, Arg<MessageDialog.DialogIcon>.Is.Anything)).Return(dialogAction);

            // Setting the flag runs the whole check: layer enumeration, dataset lookup, dialog,
            // and possibly the copy.
            setupTabViewModel.IsEdsAcquisitionChecked = true;
        }

        [Test]
        public void IsEnabled_IfAllTilesAreAcquired_ReturnsFalse()
        {
            var dataSet = MockRepository.GenerateStub<IAnalyticsDataset>();
            analyticsService.Current.Stub(s => s.GetDataset(Arg<ITileLayer>.Is.Anything, Arg<IConfigurationProvider>.Is.Anything)).Return(dataSet);

            selectionService.Stub(i => i.CurrentLayer).Return(tileLayer);
            // With every tile acquired, there is nothing left to set up, so the view model reports
            // disabled.
            tileLayer.Stub(tl => tl.AllTilesAreAcquired).Return(true);

            selectionService.Raise(s => s.CurrentLayerChanged += null, selectionService, EventArgs.Empty);
            Assert.IsFalse(setupTabViewModel.IsEnabled);
        }

        [Test]
        public void IsEnabled_IfCurrentLayerIsNotTileLayer_ReturnsFalse()
        {
            // An annotation layer is not an ITileLayer. The GetDataset stub below can't match it,
            // and the view model is expected to stay disabled.
            var imageLayer = MockRepository.GenerateStub<IAnnotationLayer>();

            selectionService.Stub(i => i.CurrentLayer).Return(imageLayer);
            var dataSet = MockRepository.GenerateStub<IAnalyticsDataset>();
            analyticsService.Current.Stub(s => s.GetDataset(Arg<ITileLayer>.Is.Anything, Arg<IConfigurationProvider>.Is.Anything)).Return(dataSet);

            selectionService.Raise(s => s.CurrentLayerChanged += null, selectionService, EventArgs.Empty);
            Assert.IsFalse(setupTabViewModel.IsEnabled);
        }

        [Test]
        public void IsEnabled_IfAllTilesAreAcquiredFalse_ReturnsTrue()
        {
            selectionService.Stub(i => i.CurrentLayer).Return(tileLayer);
            tileLayer.Stub(tl => tl.AllTilesAreAcquired).Return(false);

            var dataSet = MockRepository.GenerateStub<IAnalyticsDataset>();

            analyticsService.Current.Stub(s => s.GetDataset(Arg<ITileLayer>.Is.Anything, Arg<IConfigurationProvider>.Is.Anything)).Return(dataSet);

            selectionService.Raise(s => s.CurrentLayerChanged += null, selectionService, EventArgs.Empty);
            // A tile layer with tiles still to acquire and a dataset present enables the tab.
            Assert.IsTrue(setupTabViewModel.IsEnabled);
        }

        /// <summary>
        /// Points both locators at the stand-in host joined with the plug-in (SetupTabHost).
        /// </summary>
        private static SetupTabHost JoinStandInHost()
        {
            // Assigning the static fields is enough to reroute AnalyticsServices and MapsServices,
            // because the constructor's providers read them on each call. TearDown nulls them
            // again after the test.
            serviceLocatorStub = new Maps.Plugins.Services.ServiceLocator.ServiceLocator();
            serviceContainerStub = new ServiceContainer();
            // The host is built on the same container the lookups now use; callers dispose it with
            // a using block.
            return new SetupTabHost(serviceContainerStub);
        }

        /// <summary>
        /// With Velox, the toggle enables the dataset with the configured opacity and
        /// equalization, runs the Velox setup, and its result resizes the tile set.
        /// </summary>
        [Test]
        public void ToggleAcquisition_Velox_EnablesDatasetAndAppliesTheVeloxSetupResult()
        {
            // The using block disposes the host even when an assertion throws.
            using (var host = JoinStandInHost())
            {
                host.UseVelox();
                // Set before the view model is built and the command runs; the layer is expected
                // to pick up this 0.3.
                AnalyticsServices.Get<IConfigurationService>().Configuration.DefaultAdditiveOpacity = 0.3;
                var viewModel = new SetupTabViewModel();
                var layer = host.AddTileLayer("Tile set 1", select: true);
                // The device's 512 px height is expected to end up as both tile width and tile
                // height once the setup result is applied.
                host.VeloxDevice(layer).ResolutionHeight = 512;

                viewModel.ToggleIsAcquisitionAllowedCommand.Execute(null);

                layer.GetAnalyticsDataset().IsAcquisitionEnabled.Should().BeTrue();
                layer.AdditiveOpacity.Should().Be(0.3);
                layer.AutoHistogramEqualization.Should().BeTrue();
                layer.TilePixelWidth.Should().Be(512);
                layer.TilePixelHeight.Should().Be(512);

                // A second toggle reverses the first: acquisition off, opacity cleared to null and
                // auto equalization off. The resized resolution is not checked.
                viewModel.ToggleIsAcquisitionAllowedCommand.Execute(null);

                layer.GetAnalyticsDataset().IsAcquisitionEnabled.Should().BeFalse();
                layer.AdditiveOpacity.Should().BeNull();
                layer.AutoHistogramEqualization.Should().BeFalse();
            }
        }

        /// <summary>
        /// With a device without queuing, after the dialog, the dataset is set up and its
        /// resolution goes to this tile set and the other pending EDS tile sets, but not to one
        /// that already holds acquired tiles.
        /// </summary>
        [Test]
        public void SetupCommand_NoQueuing_ResizesThisAndOtherPendingEdsTileSets()
        {
            using (var host = JoinStandInHost())
            {
                host.UseFdi(FdiType.Velox);
                var viewModel = new SetupTabViewModel();
                var other = host.AddTileLayer("Other");
                var acquired = host.AddTileLayer("Acquired");
                // Two rows with one tile marked acquired leaves the set not fully acquired but
                // holding acquired data; it is expected to keep its 1024 px width.
                acquired.Rows = 2;
                acquired.MarkAcquired(0, 0);
                // Both earlier sets have acquisition on, so both are EDS tile sets when the new
                // one is enabled.
                other.GetAnalyticsDataset().IsAcquisitionEnabled = true;
                acquired.GetAnalyticsDataset().IsAcquisitionEnabled = true;
                // Added last with select: true, so it becomes the current layer the view model
                // works on.
                var layer = host.AddTileLayer("Tile set 1", select: true);
                viewModel.IsEdsAcquisitionChecked = true;

                viewModel.SetupCommand.CanExecute(null).Should().BeTrue();
                // CanExecute is checked first; running Execute is expected to set up the dataset
                // and resize the sets.
                viewModel.SetupCommand.Execute(null);

                layer.GetAnalyticsDataset().CanAcquire.Should().BeTrue();
                viewModel.IsSetup.Should().BeTrue();
                // The current layer and the pending set both get 512×442; the set with acquired
                // tiles is left out.
                new[] { layer.TilePixelWidth, layer.TilePixelHeight, other.TilePixelWidth, other.TilePixelHeight }.Should().Equal(512, 442, 512, 442);
                acquired.TilePixelWidth.Should().Be(1024);
            }
        }

        /// <summary>
        /// Selecting a tile set with integrated acquisition binds the parameter view models to
        /// its dataset; values are written in seconds and metres, and edge particles to the layer
        /// data.
        /// </summary>
        [Test]
        public void IntegratedAcquisition_ParameterViewModelsWriteTheDatasetOfTheSelectedTileSet()
        {
            using (var host = JoinStandInHost())
            {
                host.AddMineralogyServices();
                host.UseFdi(FdiType.Bruker);
                var viewModel = new SetupTabViewModel();
                var layer = host.AddTileLayer("Tile set 1", select: true);
                // Read once; the asserts below check that the view models write into this same
                // parameters object.
                var parameters = layer.GetAnalyticsDataset().DatasetParameters;

                // 20 µs is expected to be stored as 20e-6 seconds, 3 µm as 3e-6 metres and 5 µm as
                // 5e-6 metres, within a 1e-12 tolerance.
                viewModel.DwellViewModel.EdsDwellTime = new Dwell(20, TimeUnit.Microseconds);
                viewModel.XRaySpacingParameterViewModel.XRaySpacing = Length.FromMicrometers(3);
                viewModel.DatasetParameterGrainSizeViewModel.GrainSize = Length.FromMicrometers(5);
                // This flag is not stored in the dataset parameters. It is inverted and lands on
                // the layer data as SkipEdgeParticles = true.
                viewModel.AcquisitionModeParameterViewModel.IncludeEdgeParticles = false;

                parameters.DwellTime.Value.Should().BeApproximately(20e-6, 1e-12);
                parameters.XRaySpacing.Value.Should().BeApproximately(3e-6, 1e-12);
                parameters.GrainSize.Value.Should().BeApproximately(5e-6, 1e-12);
                AnalyticsServices.Get<Maps.Analytics.Plugin.Services.AnalyticsLayerDataService.IAnalyticsLayerDataService>()
                                 .GetLayerData(layer).SkipEdgeParticles.Should().BeTrue();
            }
        }

        /// <summary>
        /// The acquisition mode's name decides which fields show: "grid" only X-ray spacing,
        /// "centroid" only grain size, any other both.
        /// </summary>
        [Test]
        public void AcquisitionModeName_ShowsOnlyTheFieldsTheModeNeeds()
        {
            using (var host = JoinStandInHost())
            {
                host.AddMineralogyServices();
                host.UseFdi(FdiType.Bruker);
                var viewModel = new SetupTabViewModel();
                host.AddTileLayer("Tile set 1", select: true);
                var mode = viewModel.AcquisitionModeParameterViewModel;

                // "Grid" shows only X-ray spacing.
                mode.AcquisitionMode = "Grid";
                new[] { viewModel.IsXRaySpacingNeeded, viewModel.IsGrainSizeNeeded }.Should().Equal(true, false);
                // "Centroid (beta)" shows only grain size and sets CentroidModeSelected.
                mode.AcquisitionMode = "Centroid (beta)";
                new[] { viewModel.IsXRaySpacingNeeded, viewModel.IsGrainSizeNeeded, mode.CentroidModeSelected }.Should().Equal(false, true, true);
                // A name matching neither rule, such as "Mapping", shows both fields.
                mode.AcquisitionMode = "Mapping";
                new[] { viewModel.IsXRaySpacingNeeded, viewModel.IsGrainSizeNeeded }.Should().Equal(true, true);
            }
        }
    }
}
