/*
 * NUnit tests for AnalyticsDataset, run against Rhino Mocks stubs that the code under test reaches
 * through AnalyticsServices. The fixture constructor points AnalyticsServices at a static locator
 * field, and every SetUp replaces that field with a new stub. The new stub returns a configuration
 * provider that yields a fresh LayerData and an FDI service whose FDI creates one stubbed
 * IDataset. Each test builds a dataset over a stubbed tile layer, then raises events on, or stubs
 * results of, that IDataset and checks what the dataset exposes. TearDown clears the locator and
 * the dataset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Fdi.Interface.v1;
using Fdi.Interface.v1.Dataset;
using Fdi.Interface.v1.Dataset.Results;
using Maps.Analytics.Plugin.Common;
using Maps.Analytics.Plugin.PublicServices.AnalyticsProvider.Acquisition;
using Maps.Analytics.Plugin.Services;
using Maps.Analytics.Plugin.Services.FdiService;
using Maps.Common.Services;
using Maps.Common.Services.Logging;
using Maps.Common.Services.ServiceContainer;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Acquisition;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.TileLayer.LayerData;
using NUnit.Framework;
using Rhino.Mocks;

namespace Maps.Analytics.Plugin.PublicServices.AnalyticsProvider.Dataset
{
    [TestFixture]
    public class AnalyticsDatasetTests : TestSetupBase
    {
        /// <summary>
        /// Static so the locator lambda registered in the constructor can read it, and reassigning
        /// it per test needs no new registration.
        /// </summary>
        static ServiceLocator.IServiceLocator serviceLocatorStub;

        AnalyticsDataset dataset;

        ITileLayer layerMock;
        IConfigurationProvider configurationProviderMock;
        IFdiService fdiServiceMock;
        IFdi fdiMock;
        IDataset dataSetMock;

        public AnalyticsDatasetTests()
        {
            // The lambda reads the field when it is called, not now while it is still null, so
            // lookups made during a test resolve to that test's stub.
            AnalyticsServices.SetLocationProvider(() => serviceLocatorStub);
        }

        [SetUp]
        public void Setup()
        {
            SetUp();

            serviceLocatorStub = MockRepository.GenerateStub<ServiceLocator.IServiceLocator>();

            // Must follow creation of the locator stub, because InitializeDataset registers
            // service answers on it.
            InitializeDataset();
        }

        private void InitializeDataset()
        {
            layerMock = MockRepository.GenerateStub<ITileLayer>();

            var initialLayerData = new Maps.Plugins.Services.AnalyticsService.LayerData();

            configurationProviderMock = MockRepository.GenerateStub<IConfigurationProvider>();
            // IgnoreArguments makes every GetLayerData call return the same LayerData instance,
            // whatever id, plugin info or resolver is passed.
            configurationProviderMock.Stub(c =>
                c.GetLayerData<Maps.Plugins.Services.AnalyticsService.LayerData>(
                    Arg<Guid>.Is.Anything,
                    Arg<ILayerPluginInfo>.Is.Anything,
                    Arg<DataContractResolver>.Is.Anything))
                .IgnoreArguments().Return(initialLayerData);

            fdiServiceMock = MockRepository.GenerateStub<IFdiService>();

            fdiMock = MockRepository.GenerateStub<IFdi>();

            dataSetMock = MockRepository.GenerateStub<IDataset>();
            var someDataSetId = Guid.NewGuid();
            dataSetMock.Stub(ds => ds.Id).Return(someDataSetId);

            // Every CreateDataset call returns this one stub, which later tests raise events on
            // and stub Results for.
            fdiMock.Stub(f => f.CreateDataset()).Return(dataSetMock);

            fdiServiceMock.Stub(f => f.Fdi).Return(fdiMock);

            // Only the configuration provider and the FDI service are answered by this locator
            // stub.
            serviceLocatorStub.Stub(s => s.GetService<IConfigurationProvider>()).Return(configurationProviderMock);
            serviceLocatorStub.Stub(s => s.GetService<IFdiService>()).Return(fdiServiceMock);
        }

        [TearDown]
        public override void TearDown()
        {
            base.TearDown();

            // Clearing the static stub stops a locator from one test lingering into the next
            // before SetUp runs.
            serviceLocatorStub = null;

            dataset = null;
        }

        [Test]
        public void ConstructorTest()
        {
            // Passes as long as construction throws nothing; there is no assertion.
            dataset = new AnalyticsDataset(layerMock);
        }

        [Test]
        public void CreateNewLayerDataInConstructorTest()
        {
            dataset = new AnalyticsDataset(layerMock);

            // Any arguments are accepted; the test only requires that construction stored layer
            // data through the provider.
            configurationProviderMock.AssertWasCalled(cfg => cfg.StoreLayerData(Arg<Guid>.Is.Anything,
                Arg<ILayerPluginInfo>.Is.Anything, Arg<object>.Is.Anything));
        }

        [Test]
        public void EnsureFdiDataSetEventPassThrough()
        {
            dataset = new AnalyticsDataset(layerMock);

            // Both CanAcquireChanged and CanAcquireHintChanged on the IDataset are expected to
            // surface as the dataset's CanAcquireChanged, so the two raises below should give a
            // count of 2.
            int canAcquireUpdateCount = 0;
            // SetupHintChanged is raised once, so a flag is enough to show it was forwarded.
            bool setupHintUpdateHookedUp = false;

            dataset.CanAcquireChanged += (sender, args) => canAcquireUpdateCount++;
            dataset.SetupHintChanged += (sender, args) => setupHintUpdateHookedUp = true;

            dataSetMock.Raise(ds => ds.CanAcquireChanged += null, dataSetMock, EventArgs.Empty);
            dataSetMock.Raise(ds => ds.CanAcquireHintChanged += null, dataSetMock, EventArgs.Empty);

            dataSetMock.Raise(ds => ds.SetupHintChanged += null, dataSetMock, EventArgs.Empty);

            Assert.AreEqual(2, canAcquireUpdateCount,
                "can acquire should have been triggered twice from CanAcquireChanged and CanAcquireHintChanged, but wasn't");
            Assert.IsTrue(setupHintUpdateHookedUp, "SetupHintChanged not hooked up or passed through in the dataset");
        }

        [Test]
        public void TestAcquisitionSequence()
        {
            dataset = new AnalyticsDataset(layerMock);

            var dataSetResultsStub = MockRepository.GenerateStub<IResults>();
            var someImageResultStub = MockRepository.GenerateStub<IImageResult>();
            someImageResultStub.Stub(ir => ir.Metadata).Return(new Dictionary<string, object>());
            someImageResultStub.Stub(ir => ir.ExtraFiles).Return(new List<IResultFile>());

            Guid imageResultId = Guid.NewGuid();

            dataSetResultsStub.Stub(r => r.GetImageResult(imageResultId)).Return(someImageResultStub);

            dataSetMock.Stub(ds => ds.Results).Return(dataSetResultsStub);
            // Acquire returns a list holding imageResultId, the same id GetImageResult answers, so
            // the image result with empty metadata and extra files can be found from what Acquire
            // returns.
            dataSetMock.Stub(ds => ds.Acquire(Arg<IAcquisitionParameters>.Is.Anything))
                .IgnoreArguments()
                .Return(new List<Guid>{ imageResultId });

            var loggingServiceMock = MockRepository.GenerateStub<ILoggingService>();

            serviceContainerStub.Stub(s => s.GetService<ILoggingService>()).Return(loggingServiceMock);

            var acquisitionResults = dataset.Acquire(new AcquisitionParameters());

            // Only checks that a result came back, not its contents.
            Assert.IsNotNull(acquisitionResults);
        }

        [Test]
        public void GetChannelName_ReturnsChannelMetadataName()
        { 
            dataset = new AnalyticsDataset(layerMock);

            var expectedName = "Carbon";

            var dataSetResultsStub = MockRepository.GenerateStub<IResults>();
            var metadataStub = MockRepository.GenerateStub<IChannelMetadata>();

            metadataStub.Stub(c => c.Name).Return(expectedName);

            var someChannelId = Guid.NewGuid();
            // The channel id appears in both ChannelList and the metadata dictionary. Single below
            // throws unless exactly one channel carries that id, and that channel's metadata name
            // must be "Carbon".
            dataSetResultsStub.Stub(r => r.ChannelMetadaByChannelId).Return(new Dictionary<Guid, IChannelMetadata> { { someChannelId, metadataStub } });

            dataSetResultsStub.Stub(r => r.ChannelList).Return(new List<Guid> { someChannelId });

            dataSetMock.Stub(ds => ds.Results).Return(dataSetResultsStub);

            var actualName = dataset.Channels.Single(i => i.Id == someChannelId).ChannelMetadata.Name;

            Assert.AreEqual(expectedName, actualName);
        }
    }
}
