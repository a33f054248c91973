/*
 * Tests the quantification-mode view model by building channel groups, channels and per-channel
 * properties in memory and returning them from Rhino Mocks stubs of the analytics and maps service
 * locators. Each test sets up its stubs first, then creates the view model, then raises
 * CurrentLayerChanged on the selection service stub. It then checks how many mode buttons there
 * are, whether each is enabled or selected, and in one case the visibility and selectability of
 * the channels after a mode switch. The static location providers read the stub fields on each
 * call, so the fresh stubs made before every test take effect without registering the providers
 * again.
 */
using System;
using System.Collections.ObjectModel;
using Maps.Analytics.Plugin.PublicServices.AnalyticsProvider.Dataset;
using Maps.Analytics.Plugin.Services;
using Maps.Analytics.Plugin.Services.AnalyticsLayerDataService;
using Maps.Analytics.Plugin.Services.AnalyticsVisibleLayerPropertiesService;
using Maps.Common.Services;
using Maps.Common.Services.ServiceContainer;
using Maps.Plugins;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.VisibleLayerData;
using Maps.Plugins.Interfaces.Services.ServiceLocator;
using Maps.Plugins.Services.AnalyticsService;
using NUnit.Framework;
using Rhino.Mocks;

namespace Maps.Analytics.Plugin.Controls.QuantModeControl
{
    [TestFixture]
    public class QuantModeSelectionViewModelTests
    {
        #region Fields

        /// <summary>
        /// Locator stub returned by the analytics provider lambda; SetUp replaces it before every
        /// test.
        /// </summary>
        private IPluginsServiceLocator analyticsServicesStub;
        /// <summary>
        /// Container stub returned by the maps provider lambda, replaced in the same way.
        /// </summary>
        private IServiceContainer mapsServicesStub;

        /// <summary>
        /// Per-test service stubs handed out by the two locators; tests attach canned returns to
        /// them.
        /// </summary>
        private IAnalyticsLayerDataService analyticsLayerDataServiceStub;
        private IAnalyticsVisibleLayerPropertiesService analyticsVisibleLayerPropertiesServiceStub;
        private ISelectionService selectionServiceStub;

        #endregion

        #region Constructors

        /// <summary>
        /// The lambdas capture this and read the fields only when invoked, so they return whichever
        /// stubs SetUp stored most recently rather than the null values the fields hold here.
        /// </summary>
        public QuantModeSelectionViewModelTests()
        {
            AnalyticsServices.SetLocationProvider(() => this.analyticsServicesStub);
            MapsServices.SetLocationProvider(() => this.mapsServicesStub);
        }

        #endregion

        #region Test Administration

        /// <summary>
        /// Runs before each test and rebuilds every stub, so canned returns and event subscriptions
        /// from one test cannot leak into the next; the layer data and visible-layer-properties
        /// services come from the analytics locator, and the selection service from the maps
        /// container.
        /// </summary>
        [SetUp]
        public void SetUp()
        {
            this.analyticsServicesStub = MockRepository.GenerateStub<IPluginsServiceLocator>();
            this.mapsServicesStub = MockRepository.GenerateStub<IServiceContainer>();

            this.analyticsLayerDataServiceStub = MockRepository.GenerateStub<IAnalyticsLayerDataService>();
            this.analyticsServicesStub.Stub(s => s.GetService<IAnalyticsLayerDataService>()).Return(this.analyticsLayerDataServiceStub);

            this.analyticsVisibleLayerPropertiesServiceStub = MockRepository.GenerateStub<IAnalyticsVisibleLayerPropertiesService>();
            this.analyticsServicesStub.Stub(s => s.GetService<IAnalyticsVisibleLayerPropertiesService>()).Return(this.analyticsVisibleLayerPropertiesServiceStub);

            this.selectionServiceStub = MockRepository.GenerateStub<ISelectionService>();
            this.mapsServicesStub.Stub(s => s.GetService<ISelectionService>()).Return(this.selectionServiceStub);
        }

        #endregion

        [Test]
        public void Creation()
        {
            // Passes as long as the constructor does not throw while only the stubbed services are
            // available.
            new QuantModeSelectionViewModel();
        }

        [Test]
        public void CurrentLayerChanged_NonAnalytics()
        {
            var visibleLayerStub = MockRepository.GenerateStub<IMultiChannelVisibleLayer>();

            // No verification call follows, so Expect here only supplies the value returned when
            // CurrentLayer is read.
            this.selectionServiceStub.Expect(o => o.CurrentLayer).Return(visibleLayerStub);
            // Null properties stand for a layer with no analytics data, and the assertion requires
            // that this produces no buttons at all.
            this.analyticsVisibleLayerPropertiesServiceStub.Expect(o => o.GetVisibleLayerProperties(visibleLayerStub)).Return(null);

            var vm = new QuantModeSelectionViewModel();
            // The view model must be created before the event is raised, because only handlers
            // already attached to the stub run when Raise fires.
            this.selectionServiceStub.Raise(o => o.CurrentLayerChanged += null, this.selectionServiceStub, EventArgs.Empty);

            Assert.IsEmpty(vm.ModeButtons);
        }

        [Test]
        public void CurrentLayerChanged_IsAnalytics()
        {
            var channels = new ObservableCollection<IChannelDefinition>();
            var visibleLayerProps = new AnalyticsVisibleLayerProperties();
            // The two groups have no channels at all, yet the assertion expects one button per
            // group, two in total, so a group's button appears whether or not it has channels.
            visibleLayerProps.AddChannelGroup(new AnalyticsChannelGroup("group1", Guid.NewGuid()));
            visibleLayerProps.AddChannelGroup(new AnalyticsChannelGroup("group2", Guid.NewGuid()));

            var visibleLayerStub = MockRepository.GenerateStub<IMultiChannelVisibleLayer>();
            visibleLayerStub.Stub(o => o.ChannelDefinitions).Return(new ReadOnlyObservableCollection<IChannelDefinition>(channels));

            this.selectionServiceStub.Expect(o => o.CurrentLayer).Return(visibleLayerStub);
            this.analyticsVisibleLayerPropertiesServiceStub.Expect(o => o.GetVisibleLayerProperties(visibleLayerStub)).Return(visibleLayerProps);

            var vm = new QuantModeSelectionViewModel();
            this.selectionServiceStub.Raise(o => o.CurrentLayerChanged += null, this.selectionServiceStub, EventArgs.Empty);

            // Compares against the property collection's count rather than a literal, so adding a
            // group above keeps the test consistent.
            Assert.AreEqual(visibleLayerProps.ChannelGroups.Count, vm.ModeButtons.Count);
        }

        [Test]
        public void CurrentLayerChanged_NoChannelsForGroup_Disabled()
        {
            var channels = new ObservableCollection<IChannelDefinition>();
            var haadf = MockRepository.GenerateStub<IChannelDefinition>();
            haadf.DisplayName = "HAADF";
            haadf.Guid = Guid.NewGuid();
            channels.Add(haadf);
            var visibleLayerProps = new AnalyticsVisibleLayerProperties();
            var groupGuid = Guid.NewGuid();
            visibleLayerProps.AddChannelGroup(new AnalyticsChannelGroup("group1", groupGuid));
            var props = MockRepository.GenerateStub<IAnalyticsChannelProperties>();
            props.Stub(x => x.Element).Return(default(Element));
            // A null group guid leaves the single channel outside group1, so the only button is
            // built for a group with no channels and must be disabled and unselected.
            props.Stub(x => x.ChannelGroupGuid).Return(null);
            visibleLayerProps.AddChannelProperties(haadf.Guid, props);

            var visibleLayerStub = MockRepository.GenerateStub<IMultiChannelVisibleLayer>();
            visibleLayerStub.Stub(o => o.ChannelDefinitions).Return(new ReadOnlyObservableCollection<IChannelDefinition>(channels));

            this.selectionServiceStub.Expect(o => o.CurrentLayer).Return(visibleLayerStub);
            this.analyticsVisibleLayerPropertiesServiceStub.Expect(o => o.GetVisibleLayerProperties(visibleLayerStub)).Return(visibleLayerProps);

            var vm = new QuantModeSelectionViewModel();
            this.selectionServiceStub.Raise(o => o.CurrentLayerChanged += null, this.selectionServiceStub, EventArgs.Empty);

            Assert.IsFalse(vm.ModeButtons[0].IsEnabled);
            Assert.IsFalse(vm.ModeButtons[0].IsSelected);
        }

        [Test]
        public void CurrentLayerChanged_HasChannelsForGroup_Enabled()
        {
            var channels = new ObservableCollection<IChannelDefinition>();
            var au = MockRepository.GenerateStub<IChannelDefinition>();
            au.DisplayName = "Au";
            au.Guid = Guid.NewGuid();
            channels.Add(au);
            var visibleLayerProps = new AnalyticsVisibleLayerProperties();
            var groupGuid = Guid.NewGuid();
            visibleLayerProps.AddChannelGroup(new AnalyticsChannelGroup("group1", groupGuid));
            var props = MockRepository.GenerateStub<IAnalyticsChannelProperties>();
            props.Stub(x => x.Element).Return(default(Element));
            // Linking the channel to group1 makes its button enabled, while
            // SelectedChannelGroupGuid is never set, so the button stays unselected.
            props.Stub(x => x.ChannelGroupGuid).Return(groupGuid);
            visibleLayerProps.AddChannelProperties(au.Guid, props);

            var visibleLayerStub = MockRepository.GenerateStub<IMultiChannelVisibleLayer>();
            visibleLayerStub.Stub(o => o.ChannelDefinitions).Return(new ReadOnlyObservableCollection<IChannelDefinition>(channels));

            this.selectionServiceStub.Expect(o => o.CurrentLayer).Return(visibleLayerStub);
            this.analyticsVisibleLayerPropertiesServiceStub.Expect(o => o.GetVisibleLayerProperties(visibleLayerStub)).Return(visibleLayerProps);

            var vm = new QuantModeSelectionViewModel();
            this.selectionServiceStub.Raise(o => o.CurrentLayerChanged += null, this.selectionServiceStub, EventArgs.Empty);

            Assert.IsTrue(vm.ModeButtons[0].IsEnabled);
            Assert.IsFalse(vm.ModeButtons[0].IsSelected);
        }

        [Test]
        public void CurrentLayerChanged_HasChannelsForGroup_EnabledAndSelected()
        {
            var channels = new ObservableCollection<IChannelDefinition>();
            var au = MockRepository.GenerateStub<IChannelDefinition>();
            au.DisplayName = "Au";
            au.Guid = Guid.NewGuid();
            channels.Add(au);
            var visibleLayerProps = new AnalyticsVisibleLayerProperties();
            var groupGuid = Guid.NewGuid();
            // Setting the selected group to the same guid as group1 is what turns the button's
            // IsSelected on.
            visibleLayerProps.SelectedChannelGroupGuid = groupGuid;
            visibleLayerProps.AddChannelGroup(new AnalyticsChannelGroup("group1", groupGuid));
            var props = MockRepository.GenerateStub<IAnalyticsChannelProperties>();
            props.Stub(x => x.Element).Return(default(Element));
            props.Stub(x => x.ChannelGroupGuid).Return(groupGuid);
            visibleLayerProps.AddChannelProperties(au.Guid, props);

            var visibleLayerStub = MockRepository.GenerateStub<IMultiChannelVisibleLayer>();
            visibleLayerStub.Stub(o => o.ChannelDefinitions).Return(new ReadOnlyObservableCollection<IChannelDefinition>(channels));

            this.selectionServiceStub.Expect(o => o.CurrentLayer).Return(visibleLayerStub);
            this.analyticsVisibleLayerPropertiesServiceStub.Expect(o => o.GetVisibleLayerProperties(visibleLayerStub)).Return(visibleLayerProps);

            var vm = new QuantModeSelectionViewModel();
            this.selectionServiceStub.Raise(o => o.CurrentLayerChanged += null, this.selectionServiceStub, EventArgs.Empty);

            Assert.IsTrue(vm.ModeButtons[0].IsEnabled);
            Assert.IsTrue(vm.ModeButtons[0].IsSelected);
        }

        /// <summary>
        /// Starts with an empty layer and fills it in after the event, with no second
        /// CurrentLayerChanged, so the view model has to react to later changes in the properties
        /// and the channel collection.
        /// </summary>
        [Test]
        public void ButtonsAppearAfterAcquired_SelectionNotChanged()
        {
            var channels = new ObservableCollection<IChannelDefinition>();
            var au = MockRepository.GenerateStub<IChannelDefinition>();
            au.DisplayName = "Au";
            au.Guid = Guid.NewGuid();
            var visibleLayerProps = new AnalyticsVisibleLayerProperties();
            var groupGuid = Guid.NewGuid();
            var props = MockRepository.GenerateStub<IAnalyticsChannelProperties>();
            props.Stub(x => x.Element).Return(default(Element));
            props.Stub(x => x.ChannelGroupGuid).Return(groupGuid);

            var visibleLayerStub = MockRepository.GenerateStub<IMultiChannelVisibleLayer>();
            visibleLayerStub.Stub(o => o.ChannelDefinitions).Return(new ReadOnlyObservableCollection<IChannelDefinition>(channels));

            this.selectionServiceStub.Expect(o => o.CurrentLayer).Return(visibleLayerStub);
            this.analyticsVisibleLayerPropertiesServiceStub.Expect(o => o.GetVisibleLayerProperties(visibleLayerStub)).Return(visibleLayerProps);

            var vm = new QuantModeSelectionViewModel();
            this.selectionServiceStub.Raise(o => o.CurrentLayerChanged += null, this.selectionServiceStub, EventArgs.Empty);

            // At event time there are no groups and no channels, giving zero buttons.
            Assert.AreEqual(0, vm.ModeButtons.Count);

            visibleLayerProps.AddChannelGroup(new AnalyticsChannelGroup("group1", groupGuid));
            visibleLayerProps.AddChannelProperties(au.Guid, props);
            // The channel is added last, through the ObservableCollection wrapped by the read-only
            // collection that the layer stub returns, so the change notification reaches anyone
            // watching ChannelDefinitions; afterwards one group with one channel gives one enabled
            // button.
            channels.Add(au);

            Assert.AreEqual(1, vm.ModeButtons.Count);
            Assert.IsTrue(vm.ModeButtons[0].IsEnabled);
        }

        [Test]
        public void TestSwitchingModes()
        {
            var channels = new ObservableCollection<IChannelDefinition>();
            var visibleLayerProps = new AnalyticsVisibleLayerProperties();
            // The dataset holds channels 0 Au and 1 Cu in mode1, none in mode2, 2 Au and 3 Cu in
            // mode3, and 4 HAADF in no group; ChannelGroups holds mode1, mode2 and mode3 in that
            // order.
            this.StubChannelDataset(channels, visibleLayerProps);
            var visibleLayerStub = MockRepository.GenerateStub<IMultiChannelVisibleLayer>();
            visibleLayerStub.Stub(o => o.ChannelDefinitions).Return(new ReadOnlyObservableCollection<IChannelDefinition>(channels));

            this.selectionServiceStub.Expect(o => o.CurrentLayer).Return(visibleLayerStub);
            this.analyticsVisibleLayerPropertiesServiceStub.Expect(o => o.GetVisibleLayerProperties(visibleLayerStub)).Return(visibleLayerProps);

            // Mode3 is the starting selection, so the channel flags below match it: mode1 channels
            // are hidden and not selectable, and mode3 channels are selectable, with Au hidden and
            // Cu shown.
            visibleLayerProps.SelectedChannelGroupGuid = visibleLayerProps.ChannelGroups[2].Guid;
            channels[0].IsSelectable = false;
            channels[0].IsVisible = false;
            channels[1].IsSelectable = false;
            channels[1].IsVisible = false;
            channels[2].IsSelectable = true;
            channels[2].IsVisible = false;
            channels[3].IsSelectable = true;
            channels[3].IsVisible = true;
            channels[4].IsSelectable = true;
            channels[4].IsVisible = true;
            var vm = new QuantModeSelectionViewModel();
            this.selectionServiceStub.Raise(o => o.CurrentLayerChanged += null, this.selectionServiceStub, EventArgs.Empty);

            // Three groups give three buttons; mode2 has no channels and is the only disabled one,
            // and mode3 is the selected one.
            Assert.AreEqual(3, vm.ModeButtons.Count);
            Assert.IsTrue(vm.ModeButtons[0].IsEnabled);
            Assert.IsFalse(vm.ModeButtons[0].IsSelected);
            Assert.IsFalse(vm.ModeButtons[1].IsEnabled);
            Assert.IsFalse(vm.ModeButtons[1].IsSelected);
            Assert.IsTrue(vm.ModeButtons[2].IsEnabled);
            Assert.IsTrue(vm.ModeButtons[2].IsSelected);

            // Switching to mode1 should move the selection to button 0 and carry the channel state
            // across groups.
            vm.SelectMode(visibleLayerProps.ChannelGroups[0].Guid);

            Assert.AreEqual(3, vm.ModeButtons.Count);
            Assert.IsTrue(vm.ModeButtons[0].IsEnabled);
            Assert.IsTrue(vm.ModeButtons[0].IsSelected);
            Assert.IsFalse(vm.ModeButtons[1].IsEnabled);
            Assert.IsFalse(vm.ModeButtons[1].IsSelected);
            Assert.IsTrue(vm.ModeButtons[2].IsEnabled);
            Assert.IsFalse(vm.ModeButtons[2].IsSelected);
            // Traced by element: in mode3, Au was hidden and Cu was visible, and after the switch
            // mode1's Au (channel 0) is hidden and its Cu (channel 1) is visible, both now
            // selectable, while both mode3 channels become hidden and unselectable.
            Assert.IsFalse(channels[0].IsVisible);
            Assert.IsTrue(channels[0].IsSelectable);
            Assert.IsTrue(channels[1].IsVisible);
            Assert.IsTrue(channels[1].IsSelectable);
            Assert.IsFalse(channels[2].IsVisible);
            Assert.IsFalse(channels[2].IsSelectable);
            Assert.IsFalse(channels[3].IsVisible);
            Assert.IsFalse(channels[3].IsSelectable);
            // HAADF belongs to no group, so the switch leaves it visible and selectable.
            Assert.IsTrue(channels[4].IsVisible);
            Assert.IsTrue(channels[4].IsSelectable);
        }

        [Test]
        public void CurrentLayerChanged_ToALayerWithoutChannels_RemovesTheButtons()
        {
            var channels = new ObservableCollection<IChannelDefinition>();
            var visibleLayerProps = new AnalyticsVisibleLayerProperties();
            this.StubChannelDataset(channels, visibleLayerProps);
            var visibleLayerStub = MockRepository.GenerateStub<IMultiChannelVisibleLayer>();
            visibleLayerStub.Stub(o => o.ChannelDefinitions).Return(new ReadOnlyObservableCollection<IChannelDefinition>(channels));
            ILayer currentLayer = visibleLayerStub;
            // WhenCalled reads the local variable on every access, so reassigning currentLayer
            // below changes what CurrentLayer returns without adding a new stub.
            this.selectionServiceStub.Stub(o => o.CurrentLayer).WhenCalled(c => c.ReturnValue = currentLayer);
            // Properties are stubbed only for the multi-channel layer; for any other argument the
            // stub returns null.
            this.analyticsVisibleLayerPropertiesServiceStub.Stub(o => o.GetVisibleLayerProperties(visibleLayerStub)).Return(visibleLayerProps);
            var vm = new QuantModeSelectionViewModel();
            this.selectionServiceStub.Raise(o => o.CurrentLayerChanged += null, this.selectionServiceStub, EventArgs.Empty);
            Assert.AreEqual(3, vm.ModeButtons.Count);

            // A layer that is not a multi-channel layer has no groups, so no mode button is left
            // to select a group of the previous layer.
            currentLayer = MockRepository.GenerateStub<ILayer>();
            this.selectionServiceStub.Raise(o => o.CurrentLayerChanged += null, this.selectionServiceStub, EventArgs.Empty);

            // The second event must clear the three buttons left over from the first layer.
            Assert.IsEmpty(vm.ModeButtons);
        }

        #region Private Methods

        /// <summary>
        /// Fills the caller's channel collection and properties with three groups and five
        /// channels, in a fixed order that TestSwitchingModes indexes directly. The Au and Cu
        /// channels of mode1 and mode3 keep the stub default of false for IsSelectable and
        /// IsVisible until a test sets them, while HAADF starts out visible and selectable.
        /// </summary>
        private void StubChannelDataset(ObservableCollection<IChannelDefinition> channels, AnalyticsVisibleLayerProperties visibleLayerProps)
        {
            var groupGuid = Guid.NewGuid();
            visibleLayerProps.AddChannelGroup(new AnalyticsChannelGroup("mode1", groupGuid));
            var channel = MockRepository.GenerateStub<IChannelDefinition>();
            channel.DisplayName = "Au (mode1)";
            channel.Guid = Guid.NewGuid();
            channels.Add(channel);
            var props = MockRepository.GenerateStub<IAnalyticsChannelProperties>();
            props.Stub(x => x.Element).Return(Element.Au);
            props.Stub(x => x.ChannelGroupGuid).Return(groupGuid);
            visibleLayerProps.AddChannelProperties(channel.Guid, props);
            channel = MockRepository.GenerateStub<IChannelDefinition>();
            channel.DisplayName = "Cu (mode1)";
            channel.Guid = Guid.NewGuid();
            channels.Add(channel);
            props = MockRepository.GenerateStub<IAnalyticsChannelProperties>();
            props.Stub(x => x.Element).Return(Element.Cu);
            props.Stub(x => x.ChannelGroupGuid).Return(groupGuid);
            visibleLayerProps.AddChannelProperties(channel.Guid, props);
            // Mode2 gets a group but no channels, which is why its button is the disabled one in
            // both tests that use this dataset.
            groupGuid = Guid.NewGuid();
            visibleLayerProps.AddChannelGroup(new AnalyticsChannelGroup("mode2", groupGuid));

            groupGuid = Guid.NewGuid();
            visibleLayerProps.AddChannelGroup(new AnalyticsChannelGroup("mode3", groupGuid));
            channel = MockRepository.GenerateStub<IChannelDefinition>();
            channel.DisplayName = "Au (mode3)";
            channel.Guid = Guid.NewGuid();
            channels.Add(channel);
            props = MockRepository.GenerateStub<IAnalyticsChannelProperties>();
            props.Stub(x => x.Element).Return(Element.Au);
            props.Stub(x => x.ChannelGroupGuid).Return(groupGuid);
            visibleLayerProps.AddChannelProperties(channel.Guid, props);
            channel = MockRepository.GenerateStub<IChannelDefinition>();
            channel.DisplayName = "Cu (mode3)";
            channel.Guid = Guid.NewGuid();
            channels.Add(channel);
            props = MockRepository.GenerateStub<IAnalyticsChannelProperties>();
            props.Stub(x => x.Element).Return(Element.Cu);
            props.Stub(x => x.ChannelGroupGuid).Return(groupGuid);
            visibleLayerProps.AddChannelProperties(channel.Guid, props);

            channel = MockRepository.GenerateStub<IChannelDefinition>();
            channel.DisplayName = "HAADF";
            channel.Guid = Guid.NewGuid();
            channel.IsSelectable = true;
            channel.IsVisible = true;
            channels.Add(channel);
            props = MockRepository.GenerateStub<IAnalyticsChannelProperties>();
            props.Stub(x => x.Element).Return(default(Element));
            // A null group guid keeps HAADF outside every mode, so mode switches leave its flags
            // as they are.
            props.Stub(x => x.ChannelGroupGuid).Return(null);
            visibleLayerProps.AddChannelProperties(channel.Guid, props);
        }
        #endregion
    }
}
