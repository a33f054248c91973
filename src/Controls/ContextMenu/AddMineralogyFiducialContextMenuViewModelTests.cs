/*
 * Tests the context-menu view model that places mineralogy fiducials. The fiducial service is
 * built with the same holder, layers, selection and application objects the tests then inspect.
 * Shared services go both into a MapsServices container and into the AnalyticsServices locator,
 * and the FDI analytics provider is made current before the view model is built. The first two
 * tests check when the create command may run: an FDI must be selected, the holder must be present
 * and the position must fall inside a sample area. The third runs the per-id create commands and
 * follows the replace prompt through the dialog service's preset answer.
 */
using System;
using System.IO;
using System.Linq;
using Fei.Applications.Perseus.Base.Types;
using FluentAssertions;
using Maps.Analytics.Plugin.Common;
using Maps.Analytics.Plugin.PublicServices.AnalyticsProvider;
using Maps.Analytics.Plugin.Services;
using Maps.Analytics.Plugin.Services.ConfigurationService;
using Maps.Analytics.Plugin.Services.FdiLoggerService;
using Maps.Analytics.Plugin.Services.FdiService;
using Maps.Analytics.Plugin.Services.NanominAppService;
using Maps.Analytics.Plugin.Services.SampleFiducialService;
using Maps.Common.Services;
using Maps.Common.Services.ServiceContainer;
using Maps.Licensing;
using Maps.Licensing.Interfaces;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.MessageDialog;
using Maps.Plugins.Interfaces.Services.DialogService;
using Maps.Plugins.Services.AnalyticsService;
using Maps.Plugins.Services.Host;
using Maps.Plugins.Services.ServiceLocator;
using Maps.Plugins.Services.Services.AutomationStateService;
using Maps.Stubs.Devices;
using NUnit.Framework;
using Rhino.Mocks;

namespace Maps.Analytics.Plugin.Controls.ContextMenu
{
    /// <summary>
    /// Adding mineralogy fiducials from the viewer's context menu with the real fiducial
    /// service, built as AnalyticsPlugin registers it, over the stand-in host and microscope.
    /// </summary>
    [TestFixture]
    public class AddMineralogyFiducialContextMenuViewModelTests
    {
        /// <summary>
        /// Used only as the folder handed to ConfigurationProvider and StandInMicroscope; it is
        /// never created or deleted here.
        /// </summary>
        private string root;
        private HolderService holderService;
        private LayersManagerService layersManager;
        private SelectionService selectionService;
        private ApplicationService applicationService;
        private DialogService dialogService;
        private Services.AnalyticsLayerDataService.AnalyticsLayerDataService layerDataService;
        private SampleFiducialService fiducialService;
        private AddMineralogyFiducialContextMenuViewModel viewModel;

        [SetUp]
        public void SetUp()
        {
            root = Path.Combine(Path.GetTempPath(), "fiducial-" + Guid.NewGuid().ToString("N"));
            var locator = new ServiceLocator();
            var container = new ServiceContainer();
            AnalyticsServices.SetLocationProvider(() => locator);
            MapsServices.SetLocationProvider(() => container);

            // One instance is shared by the container, the locator and the Nanomin layer-data
            // helper, so they all read and write the same configuration.
            var configProvider = new ConfigurationProvider(root);
            // A 5 mm square area at the origin. The checks below accept "0.002;-0.002" and reject
            // "0.01;0.01", so the area reaches to both sides of its origin.
            var size = Length.FromMillimeters(5);
            holderService = new HolderService
            {
                CurrentHolder = new Holder("Holder", new SampleAreaDefinition("Area A", new Position(0.0, 0.0, null, null), size, size))
            };
            layersManager = new LayersManagerService();
            selectionService = new SelectionService();
            applicationService = new ApplicationService();
            dialogService = new DialogService();
            var analyticsService = new HostAnalyticsService();
            // Holder and dialog services are not put into the container: the holder goes straight
            // into the fiducial service and the dialog service is registered only in the locator.
            foreach (var service in new object[] { new Maps.Common.Services.Logging.LoggingService(), configProvider, layersManager, analyticsService, selectionService })
            {
                container.AddService(service);
            }

            AnalyticsServices.Register<ILicenseService>(() => new LicenseService());
            AnalyticsServices.Register<IConfigurationProvider>(() => configProvider);
            AnalyticsServices.Register<IAutomationStateService>(() => applicationService);
            AnalyticsServices.Register<IDialogService>(() => dialogService);
            AnalyticsServices.Register<IFdiLoggerService>(() => new FdiLoggerService());
            AnalyticsServices.Register<IFdiProviderFactory>(() => new FdiProviderFactory());
            AnalyticsServices.Register<IFdiService>(() => new FdiService());
            AnalyticsServices.Register<IConfigurationService>(() => new ConfigurationService());
            AnalyticsServices.Register<IFdiAnalyticsProvider>(() => new FdiAnalyticsProvider());
            // Makes the FDI provider current in the host's analytics service. No FDI is selected
            // yet, which is why the first check refuses and its reason names Bruker.
            analyticsService.SetAnalyticsProvider(AnalyticsServices.Get<IFdiAnalyticsProvider>());

            layerDataService = new Services.AnalyticsLayerDataService.AnalyticsLayerDataService(container, new NanominLayerDataHelper(configProvider));
            // The fiducial service is built by hand so it shares the fields' instances; the
            // assertions on layers, selection and holder then see exactly what it changed.
            fiducialService = new SampleFiducialService(holderService, new StandInMicroscope(Guid.NewGuid(), root), layerDataService,
                layersManager, new AnalyticsAnnotationManager(), applicationService, selectionService);
            AnalyticsServices.Register<ISampleFiducialService>(() => fiducialService);
            // Built last, after the fiducial service is registered, which it resolves through
            // AnalyticsServices.
            viewModel = new AddMineralogyFiducialContextMenuViewModel();
        }

        [TearDown]
        public void TearDown()
        {
            AnalyticsServices.SetLocationProvider(null);
            MapsServices.SetLocationProvider(null);
        }

        [Test]
        public void CreateFiducialsCommand_ChecksProviderThenSampleArea()
        {
            // Refused before any FDI is chosen, whatever the position, and the reason names
            // Bruker.
            viewModel.CreateFiducialsCommand.CanExecute("0;0").Should().BeFalse();
            viewModel.CannotCreateFiducialReason.Should().Contain("Bruker");

            AnalyticsServices.Get<IFdiService>().SelectFdi(FdiType.Bruker);
            viewModel.SetupForMineralogy.Should().BeTrue();
            // A null parameter is refused even with Bruker selected, because there is no position
            // to test.
            viewModel.CreateFiducialsCommand.CanExecute(null).Should().BeFalse();
            viewModel.CreateFiducialsCommand.CanExecute("0.01;0.01").Should().BeFalse();
            // The reason is only kept while a check is failing; once a position passes, it is
            // reset to null.
            viewModel.CannotCreateFiducialReason.Should().Contain("within a sample area");
            viewModel.CreateFiducialsCommand.CanExecute("0.002;-0.002").Should().BeTrue();
            viewModel.CannotCreateFiducialReason.Should().BeNull();

            // With no holder there are no sample areas, so every position is refused.
            holderService.CurrentHolder = null;
            viewModel.CreateFiducialsCommand.CanExecute("0;0").Should().BeFalse();
        }

        [Test]
        public void CreateFiducialsCommand_CircularAreaReachesHalfItsWidth()
        {
            AnalyticsServices.Get<IFdiService>().SelectFdi(FdiType.Bruker);
            var size = Length.FromMillimeters(5);
            // The trailing true makes the area circular. A point at 0.002 along X is accepted and
            // one at 0.004 is refused.
            holderService.CurrentHolder = new Holder("Holder", new SampleAreaDefinition("Round", new Position(0.0, 0.0, null, null), size, size, true));

            viewModel.CreateFiducialsCommand.CanExecute("0.002;0").Should().BeTrue();
            viewModel.CreateFiducialsCommand.CanExecute("0.004;0").Should().BeFalse();
        }

        [Test]
        public void CreateFiducial_SameIdAgain_ReplacesOnlyAfterYesAndCachesSurviveAProjectChange()
        {
            // Execute is called directly without selecting an FDI, so creation does not depend on
            // the CanExecute checks above.
            viewModel.CreateFiducial1Command.Execute("0;0");

            var first = layersManager.GetAllLayers().OfType<IAnnotationLayer>().Single();
            // The name is built from the sample area's name, the word Fiducial and the id. The
            // layer is placed in the area's layer group and becomes the current selection.
            first.DisplayName.Should().Be("Area A Fiducial 1");
            layersManager.GetAllLayers().OfType<ILayerGroup>().Single(g => g.DisplayName == "Area A").Children.Should().Contain(first);
            selectionService.CurrentLayer.Should().BeSameAs(first);
            layerDataService.GetFiducialDataForAnnotationLayer(first).FiducialId.Should().Be(1);

            // The dialog service returns the preset Answer when asked whether to replace the
            // existing fiducial 1; No keeps the first layer as the only annotation.
            dialogService.Answer = Result.No;
            viewModel.CreateFiducial1Command.Execute("0.001;0");
            layersManager.GetAllLayers().OfType<IAnnotationLayer>().Should().Equal(first);

            dialogService.Answer = Result.Yes;
            // Yes replaces fiducial 1 at the new position and fiducial 2 is then added, so two
            // layers remain and neither is the first one.
            viewModel.CreateFiducial1Command.Execute("0.001;0");
            viewModel.CreateFiducial2Command.Execute("0;0.001");
            var fiducials = layersManager.GetAllLayers().OfType<IAnnotationLayer>().ToList();
            fiducials.Should().HaveCount(2).And.NotContain(first);
            // The replacement comes first in GetAllLayers, and its stage X is the 0.001 that was
            // passed in.
            fiducials[0].StagePosition.X.Value.Should().BeApproximately(0.001, 1e-12);

            // Opening another project must not clear the service's per-area fiducial lookup: the
            // same two layers are still found and id 2 still exists.
            applicationService.OpenProject("reopened");
            var area = holderService.CurrentHolder.SampleAreaDefinitons[0];
            fiducialService.GetFiducialsInSampleArea(area).Should().BeEquivalentTo(fiducials);
            fiducialService.DoesFiducialExistsInSampleArea(area, 2).Should().BeTrue();
        }
    }
}
