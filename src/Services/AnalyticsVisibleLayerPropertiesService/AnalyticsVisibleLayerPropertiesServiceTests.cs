/*
 * Unit tests for AnalyticsVisibleLayerPropertiesService, built with NUnit and Rhino Mocks. The
 * constructor points two static service locators at fields. SetUp refills those fields with fresh
 * stubs before every test: the maps container hands out the layer manager, application, stitching,
 * analytics and configuration stubs, the analytics service returns a provider stub, and the plugin
 * locator returns a layer-data service stub. Each test builds a service around the properties
 * cache mock and shapes stub replies for one or two layers. It then drives the service by direct
 * calls or by raising events on the stubs, and checks the results, the PropertiesCreated count and
 * the calls made on the cache or configuration mocks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Maps.Analytics.Plugin.PublicServices.AnalyticsProvider.Dataset;
using Maps.Analytics.Plugin.Services.AnalyticsLayerDataService;
using Maps.Analytics.Plugin.Services.AnalyticsVisibleLayerPropertiesService;
using Maps.Common.Services;
using Maps.Common.Services.ServiceContainer;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.AnalyticsService;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.TileLayer.LayerData;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.VisibleLayerData;
using Maps.Plugins.Interfaces.Services.ServiceLocator;
using Maps.Plugins.Services;
using Maps.Plugins.Services.AnalyticsService;
using Maps.Plugins.Services.Layers.DataCache;
using NUnit.Framework;
using Rhino.Mocks;

namespace Maps.Analytics.Plugin.Services.AnalyticsVisibleLayerPropertiesService
{
    /// <summary>
    /// Every test constructs its own service, so no service state carries over between tests; only
    /// the static locator registrations persist, and they read the fields below.
    /// </summary>
    [TestFixture]
    public class AnalyticsVisibleLayerPropertiesServiceTests
    {
        /// <summary>
        /// The only object here created with GenerateMock, so tests can place Expect calls on it
        /// and check them with VerifyAllExpectations; it is rebuilt in SetUp and passed to every
        /// service constructor.
        /// </summary>
        ILayerDataCache<AnalyticsVisibleLayerProperties> propCacheMock;
        ILayersManagerService layersManagerServiceStub;
        IAnalyticsLayerDataService analyticsLayerDataServiceStub;
        IApplicationService applicationServiceStub;
        IStitchingService stitchingServiceStub;
        /// <summary>
        /// Returned by the AnalyticsServices locator; SetUp makes it answer requests for
        /// IAnalyticsLayerDataService.
        /// </summary>
        IPluginsServiceLocator analyticsDataServicesStub;
        /// <summary>
        /// Returned by the MapsServices locator; SetUp makes it answer requests for the five
        /// maps-side services stubbed below.
        /// </summary>
        IServiceContainer mapsServicesStub;
        IAnalyticsService analyticsServiceStub;
        IAnalyticsProvider providerStub;
        IConfigurationProvider configurationProvider;

        public AnalyticsVisibleLayerPropertiesServiceTests()
        {
            // The lambdas read the fields when called, not when registered, so after each SetUp
            // the locators hand out that test's new stubs without registering again.
            AnalyticsServices.SetLocationProvider(() => analyticsDataServicesStub);
            MapsServices.SetLocationProvider(() => mapsServicesStub);
        }

        [SetUp]
        public void SetUp()
        {
            // Stubs are recreated per test because Rhino Mocks keeps stubbed replies and
            // raised-event subscribers on each instance, and reusing one would leak one test's
            // setup into the next.
            analyticsDataServicesStub = MockRepository.GenerateStub<IPluginsServiceLocator>();

            mapsServicesStub = MockRepository.GenerateStub<IServiceContainer>();

            layersManagerServiceStub = MockRepository.GenerateStub<ILayersManagerService>();
            mapsServicesStub
                .Stub(s => s.GetService<ILayersManagerService>())
                .Return(layersManagerServiceStub);

            applicationServiceStub = MockRepository.GenerateStub<IApplicationService>();
            mapsServicesStub
                .Stub(s => s.GetService<IApplicationService>())
                .Return(applicationServiceStub);

            stitchingServiceStub = MockRepository.GenerateStub<IStitchingService>();
            mapsServicesStub
                .Stub(s => s.GetService<IStitchingService>())
                .Return(stitchingServiceStub);

            // The analytics service stub is also what its Current property is stubbed on below,
            // linking the maps container to the provider stub.
            analyticsServiceStub = MockRepository.GenerateStub<IAnalyticsService>();
            mapsServicesStub
                .Stub(s => s.GetService<IAnalyticsService>())
                .Return(analyticsServiceStub);

            configurationProvider = MockRepository.GenerateStub<IConfigurationProvider>();
            mapsServicesStub
                .Stub(s => s.GetService<IConfigurationProvider>())
                .Return(configurationProvider);

            // Tests that need a dataset stub GetDataset on this provider with the exact layer and
            // configurationProvider instance, so a call with other arguments gets no dataset.
            providerStub = MockRepository.GenerateStub<IAnalyticsProvider>();
            analyticsServiceStub
                .Stub(a => a.Current)
                .Return(providerStub);

            analyticsLayerDataServiceStub = MockRepository.GenerateStub<IAnalyticsLayerDataService>();
            analyticsDataServicesStub
                .Stub(s => s.GetService<IAnalyticsLayerDataService>())
                .Return(analyticsLayerDataServiceStub);

            // Created after all locator wiring; tests either stub GetParameters on it or set
            // Expect on SetParameters and GetOrCreateParameters.
            propCacheMock = MockRepository.GenerateMock<ILayerDataCache<AnalyticsVisibleLayerProperties>>();
        }

        [Test]
        public void Creation()
        {
            // Passes if constructing the service with the stubbed environment throws nothing.
            new AnalyticsVisibleLayerPropertiesService(propCacheMock);
        }

        [Test]
        public void GetVisibleLayerProperties_TileLayer_NotAnalyticsData()
        {
            var tileLayerStub = MockRepository.GenerateStub<ITileLayer>();

            // With no layer data for the tile layer, the layer is treated as non-analytics and the
            // lookup must return null.
            analyticsLayerDataServiceStub
                .Stub(o => o.GetLayerData(tileLayerStub))
                .Return(null);

            var service = new AnalyticsVisibleLayerPropertiesService(propCacheMock);
            Assert.IsNull(service.GetVisibleLayerProperties(tileLayerStub));
        }

        [Test]
        public void GetVisibleLayerProperties_TileLayer_AnalyticsDataButNotEnabled()
        {
            var tileLayerStub = MockRepository.GenerateStub<ITileLayer>();
            var analyticsLayerDataMock = MockRepository.GenerateMock<IAnalyticsLayerData>();
            // Layer data exists but acquisition is off and it carries no properties, so the
            // expected result is still null.
            analyticsLayerDataMock.IsAcquisitionEnabled = false;
            analyticsLayerDataServiceStub
                .Stub(o => o.GetLayerData(tileLayerStub))
                .Return(analyticsLayerDataMock);
            analyticsLayerDataMock.AnalyticsVisibleLayerProperties = null;

            var service = new AnalyticsVisibleLayerPropertiesService(propCacheMock);
            Assert.IsNull(service.GetVisibleLayerProperties(tileLayerStub));
        }

        [Test]
        public void GetVisibleLayerProperties_TileLayer_AnalyticsDataIsEnabled()
        {
            var tileLayerStub = MockRepository.GenerateStub<ITileLayer>();
            var analyticsLayerDataMock = MockRepository.GenerateStub<IAnalyticsLayerData>();
            // Acquisition is on but no properties are stored and no dataset or channels are
            // stubbed for this layer, so null is still expected.
            analyticsLayerDataMock.IsAcquisitionEnabled = true;
            analyticsLayerDataServiceStub
                .Stub(o => o.GetLayerData(tileLayerStub))
                .Return(analyticsLayerDataMock);
            analyticsLayerDataMock.AnalyticsVisibleLayerProperties = null;

            var service = new AnalyticsVisibleLayerPropertiesService(propCacheMock);
            Assert.IsNull(service.GetVisibleLayerProperties(tileLayerStub));
        }

        /// <summary>
        /// Runs twice, once per acquisition flag, to show that properties are created on demand
        /// only when acquisition is enabled.
        /// </summary>
        [TestCase(true)]
        [TestCase(false)]
        public void GetVisibleLayerProperties_TileLayer_IsAnalyticsData_NoProps_Create(bool isAcquisitionEnabled)
        {
            var tileLayerStub = MockRepository.GenerateStub<ITileLayer>();
            var channelDefinitions = new ObservableCollection<IChannelDefinition>();
            tileLayerStub
                .Stub(o => o.ChannelDefinitions)
                .Return(new ReadOnlyObservableCollection<IChannelDefinition>(channelDefinitions));
            var channel = MockRepository.GenerateStub<IChannelDefinition>();
            channel.DisplayName = "Au";
            channel.Guid = Guid.NewGuid();
            var channelGroup = MockRepository.GenerateStub<IAnalyticsChannelGroup>();
            channelGroup.Stub(o => o.Guid).Return(Guid.NewGuid());
            channelGroup.Stub(o => o.DisplayName).Return("Mode1");
            var channelGroups = new List<IAnalyticsChannelGroup>
            {
                channelGroup
            };
            // The metadata entry ties the channel to the element name used as the channel's
            // display name.
            var metadata = new Dictionary<string, object> {{"Element", "Au"}};
            var channelMetadata = MockRepository.GenerateStub<IAnalyticsChannelMetadata>();
            // The channel metadata points at the single group's Guid, linking the one channel to
            // the one group in the dataset.
            channelMetadata.Stub(o => o.ChannelGroupGuid).Return(channelGroup.Guid);
            channelMetadata.Stub(o => o.Metadata).Return(metadata);
            var channelStub = MockRepository.GenerateStub<IChannel>();
            // The dataset channel's Id equals the definition's Guid, which is how a channel
            // definition on the layer is matched to dataset channel data.
            channelStub.Stub(o => o.Id).Return(channel.Guid);
            channelStub.Stub(o => o.ChannelMetadata).Return(channelMetadata);
            var channels = new List<IChannel> {channelStub};
            var dataset = MockRepository.GenerateStub<IAnalyticsDataset>();
            dataset.Stub(o => o.ChannelGroups).Return(channelGroups);
            dataset.Stub(o => o.Channels).Return(channels);
            // Matched by reference on both arguments, so the service must pass this tile layer and
            // the configurationProvider stub from the container.
            providerStub.Stub(o => o.GetDataset(tileLayerStub, configurationProvider)).Return(dataset);

            // The layer manager lists only this tile layer, so any scan of all layers reaches
            // exactly one layer.
            layersManagerServiceStub
                .Stub(o => o.GetAllLayers())
                .Return(new List<ILayer>
                {
                    tileLayerStub
                });
            var analyticsLayerDataMock = MockRepository.GenerateStub<IAnalyticsLayerData>();
            analyticsLayerDataMock.IsAcquisitionEnabled = isAcquisitionEnabled;
            analyticsLayerDataServiceStub
                .Stub(o => o.GetLayerData(tileLayerStub))
                .Return(analyticsLayerDataMock);
            analyticsLayerDataMock.AnalyticsVisibleLayerProperties = null;

            var service = new AnalyticsVisibleLayerPropertiesService(propCacheMock);
            var propertiesCreatedCount = 0;
            PropertiesCreatedEventArgs args = null;
            // Records how often the event fires and keeps the last arguments for the checks inside
            // the enabled branch.
            service.PropertiesCreated += (o, e) =>
            {
                propertiesCreatedCount++;
                args = e;
            };
            // Raising CurrentProjectChanged with the service already built makes its response to a
            // project change part of this scenario before any lookup.
            applicationServiceStub.Raise(o => o.CurrentProjectChanged += null, applicationServiceStub, EventArgs.Empty);

            // At this point the layer has no channel definitions, so even with acquisition enabled
            // no properties are produced and null is expected.
            Assert.IsNull(service.GetVisibleLayerProperties(tileLayerStub));

            // After this the layer reports one definition whose Guid matches the dataset channel,
            // so properties can now be built from the dataset.
            channelDefinitions.Add(channel);
            if (isAcquisitionEnabled)
            {
                // Enabled case: the lookup must return new properties and raise PropertiesCreated
                // exactly once, with the tile layer and the same properties object in its
                // arguments.
                var props = service.GetVisibleLayerProperties(tileLayerStub);
                Assert.IsNotNull(props);
                analyticsLayerDataMock.VerifyAllExpectations();

                Assert.AreEqual(1, propertiesCreatedCount);
                Assert.IsNotNull(args);
                Assert.AreEqual(tileLayerStub, args.VisibleLayer);
                Assert.AreEqual(props, args.AnalyticsVisibleLayerProperties);
            }
            else
            {
                // Disabled case: the channel is present but acquisition is off, so no properties
                // are returned and the event never fires.
                Assert.IsNull(service.GetVisibleLayerProperties(tileLayerStub));
                analyticsLayerDataMock.VerifyAllExpectations();
                Assert.AreEqual(0, propertiesCreatedCount);
            }
        }

        [Test]
        public void GetVisibleLayerProperties_TileLayer_IsAnalyticsData_PropsExist_CreateArg()
        {
            var analyticsVisibleLayerProperties = new AnalyticsVisibleLayerProperties();
            var tileLayerStub = MockRepository.GenerateStub<ITileLayer>();
            var analyticsLayerDataStub = MockRepository.GenerateStub<IAnalyticsLayerData>();
            analyticsLayerDataServiceStub
                .Stub(o => o.GetLayerData(tileLayerStub))
                .Return(analyticsLayerDataStub);
            // Properties already stored on the layer data are returned as the same instance, and
            // finding them must not count as a creation.
            analyticsLayerDataStub.AnalyticsVisibleLayerProperties = analyticsVisibleLayerProperties;

            var service = new AnalyticsVisibleLayerPropertiesService(propCacheMock);
            var propertiesCreatedCount = 0;
            service.PropertiesCreated += (o, e) => propertiesCreatedCount++;

            Assert.AreEqual(analyticsVisibleLayerProperties, service.GetVisibleLayerProperties(tileLayerStub));
            Assert.AreEqual(0, propertiesCreatedCount);
        }

        /// <summary>
        /// Non-tile visible layers are looked up in the properties cache rather than through layer
        /// data; a null cache entry yields null.
        /// </summary>
        [Test]
        public void GetVisibleLayerProperties_VisibleLayer_NoProps()
        {
            var visibleLayerStub = MockRepository.GenerateStub<IMultiChannelVisibleLayer>();

            propCacheMock
                .Stub(o => o.GetParameters(visibleLayerStub))
                .Return(null);

            var service = new AnalyticsVisibleLayerPropertiesService(propCacheMock);
            Assert.IsNull(service.GetVisibleLayerProperties(visibleLayerStub));
        }

        [Test]
        public void GetVisibleLayerProperties_VisibleLayer_PropsExist()
        {
            var visibleLayerProperties = new AnalyticsVisibleLayerProperties();
            var visibleLayerStub = MockRepository.GenerateStub<IMultiChannelVisibleLayer>();

            propCacheMock
                .Stub(o => o.GetParameters(visibleLayerStub))
                .Return(visibleLayerProperties);

            var service = new AnalyticsVisibleLayerPropertiesService(propCacheMock);
            var propertiesCreatedCount = 0;
            service.PropertiesCreated += (o, e) => propertiesCreatedCount++;

            // A cached entry is returned unchanged and PropertiesCreated stays at zero.
            Assert.AreEqual(visibleLayerProperties, service.GetVisibleLayerProperties(visibleLayerStub));
            Assert.AreEqual(0, propertiesCreatedCount);
        }

        [Test]
        public void TileLayerStitched_WithAnalyticsVisibleLayerProperties()
        {
            var sourceVisibleLayerProperties = new AnalyticsVisibleLayerProperties();
            // Two groups are added so the copy can be checked for group count and order, not only
            // a single entry.
            sourceVisibleLayerProperties
                .AddChannelGroup(new AnalyticsChannelGroup("group1", Guid.NewGuid()));
            sourceVisibleLayerProperties
                .AddChannelGroup(new AnalyticsChannelGroup("group2", Guid.NewGuid()));
            sourceVisibleLayerProperties.SelectedChannelGroupGuid = sourceVisibleLayerProperties.ChannelGroups[1].Guid;
            var sourceLayerStub = MockRepository.GenerateStub<ITileLayer>();
            var analyticsLayerDataStub = MockRepository.GenerateStub<IAnalyticsLayerData>();
            analyticsLayerDataServiceStub
                .Stub(o => o.GetLayerData(sourceLayerStub))
                .Return(analyticsLayerDataStub);
            analyticsLayerDataStub.AnalyticsVisibleLayerProperties = sourceVisibleLayerProperties;
            var targetLayerStub = MockRepository.GenerateStub<IMultiChannelVisibleLayer>();

            // IgnoreArguments lets any SetParameters call satisfy the expectation; the actual
            // arguments are read back afterwards.
            propCacheMock
                .Expect(o => o.SetParameters(null, null))
                .IgnoreArguments();

            var service = new AnalyticsVisibleLayerPropertiesService(propCacheMock);
            var propertiesCreatedCount = 0;
            service.PropertiesCreated += (o, e) => propertiesCreatedCount++;

            // Stitching into a layer: source is the analytics tile layer, target is a visible
            // layer and the file name is null.
            stitchingServiceStub.Raise(o => o.StitchingCompleted += null,
                stitchingServiceStub, new StitchingCompletedEventArgs(sourceLayerStub, targetLayerStub, null));
            // Keeps the service reachable until after the raised event has been handled, so it
            // cannot be collected before the assertions.
            GC.KeepAlive(service);

            // Returns one argument array per recorded call; index [0][0] is the layer and [0][1]
            // the properties passed on the first call.
            var layerArgs = propCacheMock.GetArgumentsForCallsMadeOn(s => s.SetParameters(null, null));
            propCacheMock.VerifyAllExpectations();
            Assert.AreEqual(1, propertiesCreatedCount);
            Assert.AreEqual(targetLayerStub, layerArgs[0][0]);
            var actualParameters = layerArgs[0][1] as AnalyticsVisibleLayerProperties;
            Assert.AreEqual(sourceVisibleLayerProperties.SelectedChannelGroupGuid, actualParameters.SelectedChannelGroupGuid);
            Assert.AreEqual(sourceVisibleLayerProperties.ChannelGroups.Count, actualParameters.ChannelGroups.Count);
            Assert.AreEqual(sourceVisibleLayerProperties.ChannelGroups[0].Guid, actualParameters.ChannelGroups[0].Guid);
            Assert.AreEqual(sourceVisibleLayerProperties.ChannelGroups[0].DisplayName, actualParameters.ChannelGroups[0].DisplayName);
        }

        [Test]
        public void TileLayerStitched_WithoutAnalyticsVisibleLayerProperties()
        {
            var sourceLayerStub = MockRepository.GenerateStub<ITileLayer>();
            var analyticsLayerDataStub = MockRepository.GenerateStub<IAnalyticsLayerData>();
            // The layer data stub's properties are never set, so they stay null, and stitching
            // must neither write to the cache nor raise PropertiesCreated.
            analyticsLayerDataServiceStub
                .Stub(o => o.GetLayerData(sourceLayerStub))
                .Return(analyticsLayerDataStub);
            var targetLayerStub = MockRepository.GenerateStub<IMultiChannelVisibleLayer>();

            // Repeat.Never turns any SetParameters call into a failure when VerifyAllExpectations
            // runs.
            propCacheMock
                .Expect(o => o.SetParameters(null, null))
                .IgnoreArguments()
                .Repeat.Never();

            var service = new AnalyticsVisibleLayerPropertiesService(propCacheMock);
            var propertiesCreatedCount = 0;
            service.PropertiesCreated += (o, e) => propertiesCreatedCount++;

            stitchingServiceStub.Raise(o => o.StitchingCompleted += null,
                stitchingServiceStub, new StitchingCompletedEventArgs(sourceLayerStub, targetLayerStub, null));
            GC.KeepAlive(service);

            propCacheMock.VerifyAllExpectations();
            Assert.AreEqual(0, propertiesCreatedCount);
        }

        [Test]
        public void TileLayerStitched_WithAnalyticsVisibleLayerProperties_StitchedToFile()
        {
            var sourceVisibleLayerProperties = new AnalyticsVisibleLayerProperties();
            var sourceLayerStub = MockRepository.GenerateStub<ITileLayer>();
            var analyticsLayerDataStub = MockRepository.GenerateStub<IAnalyticsLayerData>();
            analyticsLayerDataServiceStub
                .Stub(o => o.GetLayerData(sourceLayerStub))
                .Return(analyticsLayerDataStub);
            analyticsLayerDataStub.AnalyticsVisibleLayerProperties = sourceVisibleLayerProperties;

            propCacheMock
                .Expect(o => o.SetParameters(null, null))
                .IgnoreArguments()
                .Repeat.Never();

            var service = new AnalyticsVisibleLayerPropertiesService(propCacheMock);
            var propertiesCreatedCount = 0;
            service.PropertiesCreated += (o, e) => propertiesCreatedCount++;

            // Stitching to a file gives a null target layer and a file name, so even though the
            // source has properties nothing is stored and no event fires.
            stitchingServiceStub.Raise(o => o.StitchingCompleted += null,
                stitchingServiceStub, new StitchingCompletedEventArgs(sourceLayerStub, null, "someFileName.tif"));
            GC.KeepAlive(service);

            propCacheMock.VerifyAllExpectations();
            Assert.AreEqual(0, propertiesCreatedCount);
        }

        [Test]
        public void TileLayerRemovedAndAddedAgain()
        {
            var tileLayerStub = MockRepository.GenerateStub<ITileLayer>();
            // An empty definitions collection is stubbed so handling the layer can read
            // ChannelDefinitions without getting null.
            tileLayerStub
                .Stub(o => o.ChannelDefinitions)
                .Return(new ReadOnlyObservableCollection<IChannelDefinition>(new ObservableCollection<IChannelDefinition>()));
            var service = new AnalyticsVisibleLayerPropertiesService(propCacheMock);
            var args = new LayerEventArgs(tileLayerStub);

            // Adds, removes and re-adds the same layer with the same event arguments; the second
            // add must not throw.
            layersManagerServiceStub.Raise(o => o.LayerAdded += null, layersManagerServiceStub, args);
            layersManagerServiceStub.Raise(o => o.LayerRemoved += null, layersManagerServiceStub, args);
            Assert.DoesNotThrow(() => layersManagerServiceStub.Raise(o => o.LayerAdded += null, layersManagerServiceStub, args));
            GC.KeepAlive(service);
        }

        [Test]
        public void CopyAnalyticsProperties_TargetLacksAChannelName_ReturnsNull()
        {
            var channel = MockRepository.GenerateStub<IChannelDefinition>();
            channel.Guid = Guid.NewGuid();
            channel.DisplayName = "Au";
            var sourceVisibleLayerProperties = new AnalyticsVisibleLayerProperties();
            // The source holds properties for one channel, keyed by the Guid of its only
            // definition.
            sourceVisibleLayerProperties.AddChannelProperties(channel.Guid, MockRepository.GenerateStub<IAnalyticsChannelProperties>());
            var sourceLayerStub = MockRepository.GenerateStub<IMultiChannelVisibleLayer>();
            sourceLayerStub
                .Stub(o => o.ChannelDefinitions)
                .Return(new ReadOnlyObservableCollection<IChannelDefinition>(new ObservableCollection<IChannelDefinition> { channel }));
            propCacheMock.Stub(o => o.GetParameters(sourceLayerStub)).Return(sourceVisibleLayerProperties);
            var targetLayerStub = MockRepository.GenerateStub<IMultiChannelVisibleLayer>();
            // The target exposes no channel definitions, so the source channel has no counterpart
            // and the copy must return null.
            targetLayerStub
                .Stub(o => o.ChannelDefinitions)
                .Return(new ReadOnlyObservableCollection<IChannelDefinition>(new ObservableCollection<IChannelDefinition>()));

            var service = new AnalyticsVisibleLayerPropertiesService(propCacheMock);
            Assert.IsNull(service.CopyAnalyticsProperties(sourceLayerStub, targetLayerStub));
        }

        [Test]
        public void OnExportLayer_TileLayer()
        {
            var sourceVisibleLayerProperties = new AnalyticsVisibleLayerProperties();
            var sourceLayerStub = MockRepository.GenerateStub<ITileLayer>();
            var targetLayerStub = MockRepository.GenerateStub<ITileLayer>();
            var sourceAnalyticsLayerData = MockRepository.GenerateStub<IAnalyticsLayerData>();
            analyticsLayerDataServiceStub
                .Stub(o => o.GetLayerData(sourceLayerStub))
                .Return(sourceAnalyticsLayerData);
            sourceAnalyticsLayerData.AnalyticsVisibleLayerProperties = sourceVisibleLayerProperties;
            var configurationProviderMock = MockRepository.GenerateMock<IConfigurationProvider>();

            // For a tile layer source the export must not store any layer data through the given
            // configuration provider.
            configurationProviderMock
                .Expect(o => o.StoreLayerData(Guid.Empty, null, null))
                .IgnoreArguments()
                .Repeat.Never();

            // The configuration provider mock is passed straight to OnExportLayer, separate from
            // the one the container returns.
            var service = new AnalyticsVisibleLayerPropertiesService(propCacheMock);
            var propertiesCreatedCount = 0;
            service.PropertiesCreated += (o, e) => propertiesCreatedCount++;

            service.OnExportLayer(sourceLayerStub, targetLayerStub, configurationProviderMock);
            GC.KeepAlive(service);

            propCacheMock.VerifyAllExpectations();
            configurationProviderMock.VerifyAllExpectations();
            Assert.AreEqual(0, propertiesCreatedCount);
        }

        [Test]
        public void OnExportLayer_VisibleLayer()
        {
            var sourceVisibleLayerProperties = new AnalyticsVisibleLayerProperties();
            var sourceLayerStub = MockRepository.GenerateStub<IMultiChannelVisibleLayer>();
            var targetLayerStub = MockRepository.GenerateStub<IMultiChannelVisibleLayer>();
            var configurationProviderMock = MockRepository.GenerateMock<IConfigurationProvider>();
            // For a visible layer source the export is expected to store layer data, and
            // VerifyAllExpectations fails if StoreLayerData is not called.
            configurationProviderMock
                .Expect(o => o.StoreLayerData(Guid.Empty, null, null))
                .IgnoreArguments();

            propCacheMock.Stub(o => o.GetParameters(sourceLayerStub)).Return(sourceVisibleLayerProperties);
            // Exporting must only read the source's cached properties: the target's cache entry is
            // neither set nor created, and no PropertiesCreated event fires.
            propCacheMock
                .Expect(o => o.SetParameters(null, null))
                .IgnoreArguments()
                .Repeat.Never();
            propCacheMock.Expect(o => o.GetOrCreateParameters(targetLayerStub))
                .Repeat.Never();

            var service = new AnalyticsVisibleLayerPropertiesService(propCacheMock);
            var propertiesCreatedCount = 0;
            service.PropertiesCreated += (o, e) => propertiesCreatedCount++;

            service.OnExportLayer(sourceLayerStub, targetLayerStub, configurationProviderMock);
            GC.KeepAlive(service);

            propCacheMock.VerifyAllExpectations();
            configurationProviderMock.VerifyAllExpectations();
            Assert.AreEqual(0, propertiesCreatedCount);
        }
    }
}
