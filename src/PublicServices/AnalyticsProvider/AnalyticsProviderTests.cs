/*
 * Unit tests for AnalyticsProvider that swap the static service lookups of AnalyticsServices and
 * MapsServices for Rhino Mocks stubs. The constructor points both lookups at lambdas that read the
 * static stub fields, Setup fills those fields and wires the locator before creating the provider,
 * and TearDown clears them. Each test queues GetLayerData results with Repeat.Once so that
 * successive calls in one test see different layer data. The tests then check that dataset ids and
 * datasets come back non-null and that an FdiChanged event from the FDI service is passed on.
 */
namespace Maps.Analytics.Plugin.PublicServices.AnalyticsProvider
{
    using System;
    using System.Runtime.Serialization;

    using Dataset;

    using Maps.Analytics.Plugin.Services;
    using Maps.Analytics.Plugin.Services.FdiService;
    using Maps.Common.Services;
    using Maps.Common.Services.ServiceContainer;
    using Maps.Plugins.Interfaces;
    using Maps.Plugins.Interfaces.Services;
    using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset;
    using Maps.Plugins.Interfaces.Services.ServiceLocator;
    using Maps.Plugins.Services.AnalyticsService;

    using NUnit.Framework;

    using Rhino.Mocks;

    [TestFixture]
    public class AnalyticsProviderTests
    {
        /// <summary>
        /// The lookup lambdas read these static fields each time they run, so assigning new stubs
        /// in Setup changes what the global lookups return without registering the lambdas again.
        /// </summary>
        private static IServiceLocator serviceLocatorStub;
        private static IServiceContainer serviceContainerStub;

        private IConfigurationProvider configurationProvider;
        private IFdiService fdiService;

        private AnalyticsProvider analyticsProvider;

        public AnalyticsProviderTests()
        {
            // The lambdas are registered once per fixture instance. Because they read the current
            // field values, they return null after TearDown until the next Setup runs.
            AnalyticsServices.SetLocationProvider(() => serviceLocatorStub);
            MapsServices.SetLocationProvider(() => serviceContainerStub);
        }

        [SetUp]
        public void Setup()
        {
            serviceLocatorStub = MockRepository.GenerateStub<IServiceLocator>();
            serviceContainerStub = MockRepository.GenerateStub<IServiceContainer>();

            configurationProvider = MockRepository.GenerateStub<IConfigurationProvider>();
            fdiService = MockRepository.GenerateStub<IFdiService>();

            // The provider reaches its collaborators through the locator, so each service it asks
            // for must be stubbed here. Otherwise the stub's default result for that service is
            // returned.
            serviceLocatorStub.Stub(s => s.GetService<IConfigurationProvider>()).Return(configurationProvider);
            serviceLocatorStub.Stub(s => s.GetService<IFdiService>()).Return(fdiService);
            serviceLocatorStub.Stub(s => s.GetService<IAnalyticsPlugin>()).Return(MockRepository.GenerateStub<IAnalyticsPlugin>());

            // The provider is created only after the locator is wired, so every service it
            // resolves, including during construction, is one of these stubs.
            analyticsProvider = new AnalyticsProvider();
        }

        [TearDown]
        public void TearDown()
        {
            // Nulling the statics keeps stubs from one test out of the next test, and out of any
            // other code that still reads through the lookups.
            serviceLocatorStub = null;
            serviceContainerStub = null;
            analyticsProvider = null;
        }

        [Test]
        public void GetFdiDasetId_ReturnsLayerDatasetId()
        {
            // Arrange
            var tileLayer = MockRepository.GenerateStub<ITileLayer>();
            // Repeat.Once means only the next GetLayerData call returns this LayerData. After that
            // the stub falls through to whatever is queued later in the test.
            configurationProvider.Stub(c => c.GetLayerData<LayerData>(Arg<Guid>.Is.Anything, Arg<ILayerPluginInfo>.Is.Anything, Arg<DataContractResolver>.Is.Anything))
                .Return(new LayerData())
                .Repeat.Once();

            // Act
            var datasetGuid = this.analyticsProvider.GetFdiDatasetId(tileLayer);

            // Assert
            Assert.IsNotNull(datasetGuid);

            // Arrange
            configurationProvider.Stub(c => c.GetLayerData<LayerData>(Arg<Guid>.Is.Anything, Arg<ILayerPluginInfo>.Is.Anything, Arg<DataContractResolver>.Is.Anything))
                .Return(null)
                .Repeat.Once();
            // The second half of the test queues a null result ahead of a permanent LayerData
            // result, then stubs the FDI creation chain. CreateDataset returns a dataset whose Id
            // is a fresh Guid, for the path the provider takes when no layer data is found.
            var fdiMock = MockRepository.GenerateStub<Fdi.Interface.v1.IFdi>();
            var datasetMock = MockRepository.GenerateStub<Fdi.Interface.v1.Dataset.IDataset>();
            var id = Guid.NewGuid();
            datasetMock.Stub(ds => ds.Id).Return(id);
            fdiMock.Stub(f => f.CreateDataset()).Return(datasetMock);
            fdiService.Stub(f => f.Fdi).Return(fdiMock);
            serviceLocatorStub.Stub(s => s.GetService<Fdi.Interface.v1.IFdi>()).Return(fdiMock);
            serviceLocatorStub.Stub(s => s.GetService<Fdi.Interface.v1.Dataset.IDataset>()).Return(datasetMock);
            // Without Repeat, this result applies to every GetLayerData call once the queued null
            // has been used.
            configurationProvider.Stub(c => c.GetLayerData<LayerData>(Arg<Guid>.Is.Anything, Arg<ILayerPluginInfo>.Is.Anything, Arg<DataContractResolver>.Is.Anything)).Return(new LayerData());

            // Act
            var datasetGuid2 = this.analyticsProvider.GetFdiDatasetId(tileLayer);

            // Assert
            Assert.IsNotNull(datasetGuid2);
        }

        [Test]
        public void FdiServiceFdiChangedNotifiesFdiChanged()
        {
            // Arrange
            var fdiChanged = false;
            // The Fdi stub exposes a health check stub, so code reached through the Fdi's
            // HealthCheck property after the change finds an object.
            var fdiMock = MockRepository.GenerateStub<Fdi.Interface.v1.IFdi>();
            var healthCheckMock = MockRepository.GenerateStub<Fdi.Interface.v1.HealthCheck.IHealthCheck>();

            fdiMock.Stub(fdi => fdi.HealthCheck).Return(healthCheckMock);
            fdiService.Stub(f => f.Fdi).Return(fdiMock);

            this.analyticsProvider.FdiChanged += (sender, args) => fdiChanged = true;

            // Act
            this.fdiService.Raise(fdis => fdis.FdiChanged += null, this.fdiService, EventArgs.Empty);

            // Assert
            Assert.IsTrue(fdiChanged, "FdiService changed its provider but the AnalyticsProvider did not notify fdi change.");
        }

        [Test]
        public void GetDataset_ReturnsAnalyticsDataset()
        {
            // Arrange
            var tileLayer = MockRepository.GenerateStub<ITileLayer>();
            // Only the first GetDataset call in this test gets this LayerData. The later stubs
            // supply the null-then-data sequence for the second call.
            configurationProvider.Stub(c => c.GetLayerData<LayerData>(Arg<Guid>.Is.Anything, Arg<ILayerPluginInfo>.Is.Anything, Arg<DataContractResolver>.Is.Anything)).Return(new LayerData()).Repeat.Once();
            var fdiMock = MockRepository.GenerateStub<Fdi.Interface.v1.IFdi>();
            var datasetMock = MockRepository.GenerateStub<Fdi.Interface.v1.Dataset.IDataset>();
            var id = Guid.NewGuid();
            datasetMock.Stub(ds => ds.Id).Return(id);
            fdiMock.Stub(f => f.CreateDataset()).Return(datasetMock);
            fdiService.Stub(f => f.Fdi).Return(fdiMock);
            serviceLocatorStub.Stub(s => s.GetService<Fdi.Interface.v1.IFdi>()).Return(fdiMock);
            serviceLocatorStub.Stub(s => s.GetService<Fdi.Interface.v1.Dataset.IDataset>()).Return(datasetMock);

            // Act
            var analyticsDataset = this.analyticsProvider.GetDataset(tileLayer);

            // Assert
            Assert.IsNotNull(analyticsDataset);

            // Arrange
            configurationProvider.Stub(c => c.GetLayerData<LayerData>(Arg<Guid>.Is.Anything, Arg<ILayerPluginInfo>.Is.Anything, Arg<DataContractResolver>.Is.Anything))
                .Return(null).Repeat.Once();

            // This fallback applies once the single null result above has been used, so calls
            // after the first see layer data again.
            configurationProvider.Stub(c => c.GetLayerData<LayerData>(Arg<Guid>.Is.Anything, Arg<ILayerPluginInfo>.Is.Anything, Arg<DataContractResolver>.Is.Anything))
                .Return(new LayerData());

            // Act
            var analyticsDataset2 = this.analyticsProvider.GetDataset(tileLayer);

            // Assert
            Assert.IsNotNull(analyticsDataset2);
        }
    }
}
