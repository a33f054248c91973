/*
 * These tests build SetupDialogViewModel and its content view model against service locators
 * controlled by the test. The constructor installs location providers that read two static fields.
 * Setup refills those fields with fresh Rhino Mocks stubs before each test, and TearDown clears
 * them. One test only checks that construction succeeds. The other swaps in real locator and
 * container instances plus a SetupTabHost to check that the "To microscope" command applies the
 * selected tile layer.
 */
using Maps.Analytics.Plugin.Services.FdiService;
using Maps.Common.Services;
using Maps.Common.Services.ServiceContainer;
using Maps.Plugins;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.ServiceLocator;
using Maps.Plugins.Interfaces.Services.ViewLookupService;
using NUnit.Framework;
using Rhino.Mocks;


namespace Maps.Analytics.Plugin.Controls.SetupTab.SetupDialog
{
    [TestFixture]
    public class SetupDialogViewModelTests
    {
        private static IPluginsServiceLocator serviceLocatorStub;
        private static IServiceContainer serviceContainerStub;

        public SetupDialogViewModelTests()
        {
            // The providers read the static fields on every lookup, so reassigning the fields in
            // Setup or inside a test redirects all later service resolution.
            Services.AnalyticsServices.SetLocationProvider(() => serviceLocatorStub);
            MapsServices.SetLocationProvider(() => serviceContainerStub);
        }


        [SetUp]
        public void Setup()
        {
            serviceLocatorStub = MockRepository.GenerateStub<IPluginsServiceLocator>();

            serviceContainerStub = MockRepository.GenerateStub<IServiceContainer>();
            var viewLookupServiceStub = MockRepository.GenerateStub<IViewLookupService>();
            // The view lookup service must resolve because view models register their views in
            // static constructors.
            serviceContainerStub.Stub(s => s.GetService<IViewLookupService>()).Return(viewLookupServiceStub);

            var fdiServiceStub = MockRepository.GenerateStub<IFdiService>();
            var fdiStub = MockRepository.GenerateStub<Fdi.Interface.IFdi>();
            var aboutStub = MockRepository.GenerateStub<Fdi.Interface.About.IAbout>();

            // This chain lets code that reads Fdi.About.ApplicationName get a value instead of
            // null.
            fdiServiceStub.Stub(s => s.Fdi).Return(fdiStub);
            fdiStub.Stub(f => f.About).Return(aboutStub);
            aboutStub.Stub(a => a.ApplicationName).Return("unit tests");

            serviceLocatorStub.Stub(s => s.GetService<IFdiService>()).Return(fdiServiceStub);
            var pluginViewLookupServiceStub = MockRepository.GenerateStub<IViewLookupService>();
            serviceLocatorStub.Stub(s => s.GetService<IViewLookupService>()).Return(pluginViewLookupServiceStub);
        }

        [TearDown]
        public void TearDown()
        {
            // Clearing the fields makes any lookup after a test return null instead of leaking the
            // previous test's services.
            serviceLocatorStub = null;
            serviceContainerStub = null;
        }

        [Test]
        public void CreateSetupDialogViewModelConstructor()
        {
            // The test passes as long as construction does not throw with the services from Setup.
            SetupDialogViewModel viewModel = new SetupDialogViewModel();
        }

        /// <summary>
        /// "To microscope" applies the selected tile set to the connected microscope (the
        /// stand-in TEM).
        /// </summary>
        [Test]
        public void ToMicroscopeCommand_AppliesTheSelectedTileSetToTheMicroscope()
        {
            // These real instances replace the fields that the providers return, so the command
            // below resolves its services from what the host registers.
            serviceLocatorStub = new Maps.Plugins.Services.ServiceLocator.ServiceLocator();
            serviceContainerStub = new ServiceContainer();
            using (var host = new VeloxParameters.SetupTabHost(serviceContainerStub))
            {
                // The layer is added and made the current selection, which the command acts on.
                var layer = host.AddTileLayer("Tile set 1", select: true);

                new SetupDialogContentViewModel().ToMicroscopeCommand.Execute(null);

                // AreSame requires the exact layer instance to have been applied, not an equal
                // copy.
                Assert.AreSame(layer, host.Microscope.AppliedTileLayer);
            }
        }

    }
}
