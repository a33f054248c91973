/*
 * Checks that a tile layer name monitor asks the nanomin database service to synchronize a layer's
 * name when the current layer's display name changes. The fixture points the static
 * AnalyticsServices locator at a Rhino Mocks stub whose selection, database and license services
 * are rebuilt in SetUp before every test. The test makes the target layer current, creates the
 * monitor, raises the selection change and then the name change on the stubs, and records through
 * a flag whether the synchronize call arrived for that layer.
 */
using Maps.Analytics.Plugin.Services.NanominDatabaseService;
using Maps.Licensing.Interfaces;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.ServiceLocator;
using NUnit.Framework;
using Rhino.Mocks;

namespace Maps.Analytics.Plugin.Services.AnalyticsTileLayerNameMonitor
{
    [TestFixture]
    public class AnalyticsTileLayerNameMonitorTest
    {
        private IPluginsServiceLocator analyticsServicesStub;
        private INanominDatabaseService nanominDatabaseServiceStub;
        private ISelectionService selectionServiceStub;
        private ITileLayer targetLayerStub;
        private ILicenseService licenseService;

        public AnalyticsTileLayerNameMonitorTest()
        {
            // The lambda reads the field at each lookup, so it returns the stub SetUp assigned for
            // the running test rather than the null the field holds during construction.
            AnalyticsServices.SetLocationProvider(()=> analyticsServicesStub);
        }

        [SetUp]
        public void SetUp()
        {
            analyticsServicesStub =MockRepository.GenerateStub<IPluginsServiceLocator>();
            nanominDatabaseServiceStub =MockRepository.GenerateStub<INanominDatabaseService>();
            analyticsServicesStub.Stub(s => s.GetService<INanominDatabaseService>()).Return(nanominDatabaseServiceStub);

            selectionServiceStub = MockRepository.GenerateStub<ISelectionService>();
            analyticsServicesStub.Stub(s => s.GetService<ISelectionService>()).Return(selectionServiceStub);

            targetLayerStub = MockRepository.GenerateStub<ITileLayer>();

            licenseService = MockRepository.GenerateStub<ILicenseService>();
            var nanoMineralizeOption = MockRepository.GenerateMock<ILicenseOption>();
            nanoMineralizeOption.Stub(l=>l.IsActivated).Return(true);
            // Only a GetLicense request for the Mineralogy option is stubbed to return an
            // activated option.
            licenseService.Stub(l => l.GetLicense(LicenseOptionName.Mineralogy)).Return(nanoMineralizeOption);
            analyticsServicesStub.Stub(s => s.GetService<ILicenseService>()).Return(licenseService);
        }

        [Test]
        public void TileLayerNameChanged_TriggerUpdateToDescriptionInDatabase()
        {
            // given this analytics plugin is loaded

            // given this new layer was activated
            selectionServiceStub.Stub(s => s.CurrentLayer).Return(targetLayerStub);

            var synchronizeRequested = false;
            // The flag is set only if the call is made with the target layer stub as its argument.
            nanominDatabaseServiceStub.Stub(db => db.SynchonizeTileLayerName(targetLayerStub))
                .WhenCalled(p => { synchronizeRequested = true; });

            // when instantiating the tile layer name monitor
            var sut = new AnalyticsTileLayerNameMonitor();
            Assert.IsNotNull(sut,"this is just to pass build warning...");

            // The selection change is raised before the name change, so the monitor has been told
            // about the current layer, which returns the target stub, before that layer's name
            // changes.
            selectionServiceStub.Raise(s => s.CurrentLayerChanged += null, null, System.EventArgs.Empty);

            // when updating name
            targetLayerStub.Raise(l => l.DisplayNameChanged += null, targetLayerStub, System.EventArgs.Empty);

            // then expect database description value to be updated
            System.GC.KeepAlive(sut);
            // The flag is checked after GC.KeepAlive, which keeps the monitor reachable until both
            // events have been raised.
            Assert.True(synchronizeRequested,
                "Expected request to synchronize the tile layers name in the database when the layer name changed, but didn't receive one");
        }
    }
}
