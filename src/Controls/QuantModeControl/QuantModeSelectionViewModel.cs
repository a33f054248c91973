/*
 * Turns the channel groups of the currently selected multi-channel layer into mode buttons, and
 * switches which group's channels are selectable and visible. A new selected layer, properties
 * created for the current layer, a change to the layer's channel collection, or a change to
 * ChannelGroups or ChannelProperties all lead to UpdateState. UpdateState rebuilds the buttons,
 * maps each group Guid to its channels, and reapplies the group stored in the layer properties.
 * SelectMode makes the chosen group's channels selectable, carries visibility over from the
 * previous mode, hides and locks every other group's channels, and stores the choice back in the
 * properties.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Maps.Analytics.Plugin.Services;
using Maps.Analytics.Plugin.Services.AnalyticsLayerDataService;
using Maps.Analytics.Plugin.Services.AnalyticsVisibleLayerPropertiesService;
using Maps.Common.Services;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.VisibleLayerData;
using Maps.Plugins.ViewModels;

namespace Maps.Analytics.Plugin.Controls.QuantModeControl
{
    public class QuantModeSelectionViewModel : ViewModelBase
    {
        private ReadOnlyCollection<ModeButtonViewModel> modeButtons;
        /// <summary>
        /// Maps each channel group Guid to the layer's channels in that group. UpdateState clears
        /// it, UpdateModeButtons adds one key per group, and UpdateGroupMappings then fills the
        /// lists.
        /// </summary>
        private Dictionary<Guid, List<IChannelDefinition>> channelGroupMapping = new Dictionary<Guid, List<IChannelDefinition>>();
        private IMultiChannelVisibleLayer currentLayer;
        /// <summary>
        /// Guid of the mode last applied by SelectMode. Null means no mode is active, so the next
        /// SelectMode applies in full even if it names the group already stored in the properties.
        /// </summary>
        private Guid? selectedModeGuid;
        /// <summary>
        /// Properties of currentLayer, kept so their PropertyChanged handler can be detached when
        /// the layer changes or on dispose.
        /// </summary>
        private IAnalyticsVisibleLayerProperties properties;
        private IAnalyticsLayerDataService analyticsLayerDataService => AnalyticsServices.Get<IAnalyticsLayerDataService>();
        private IAnalyticsVisibleLayerPropertiesService analyticsVisibleLayerPropertiesService => AnalyticsServices.Get<IAnalyticsVisibleLayerPropertiesService>();
        private ISelectionService SelectionService => MapsServices.GetService<ISelectionService>();

        public ReadOnlyCollection<ModeButtonViewModel> ModeButtons
        {
            get { return modeButtons; }
            set
            {
                modeButtons = value;
                OnPropertyChanged(nameof(ModeButtons));
            }
        }

        /// <summary>
        /// No layer is read here, so the button list stays empty until the first
        /// CurrentLayerChanged event.
        /// </summary>
        public QuantModeSelectionViewModel()
        {
            SelectionService.CurrentLayerChanged += SelectionService_CurrentLayerChanged;
            ModeButtons = new List<ModeButtonViewModel>().AsReadOnly();
            analyticsVisibleLayerPropertiesService.PropertiesCreated += AnalyticsVisibleLayerPropertiesService_PropertiesCreated;
        }

        /// <summary>
        /// Detaches the same handlers that RefreshForCurrentLayer attaches, so the services and the
        /// layer stop calling into a disposed view model.
        /// </summary>
        protected override void OnDispose(bool disposing)
        {
            if (disposing)
            {
                analyticsVisibleLayerPropertiesService.PropertiesCreated -= AnalyticsVisibleLayerPropertiesService_PropertiesCreated;
                SelectionService.CurrentLayerChanged -= SelectionService_CurrentLayerChanged;
                if (currentLayer != null)
                {
                    if (currentLayer.ChannelDefinitions is INotifyCollectionChanged channelDefinitions)
                    {
                        channelDefinitions.CollectionChanged -= ChannelDefinitions_CollectionChanged;
                        if (properties != null)
                        {
                            properties.PropertyChanged -= AnalyticsProperties_PropertyChanged;
                        }

                        properties = null;
                        selectedModeGuid = null;
                    }
                }

                currentLayer = null;
            }
            base.OnDispose(disposing);
        }

        /// <summary>
        /// Properties can be created after their layer was selected; a refresh for the current
        /// layer then fetches them and attaches to them.
        /// </summary>
        private void AnalyticsVisibleLayerPropertiesService_PropertiesCreated(object sender, PropertiesCreatedEventArgs e)
        {
            if (currentLayer == e.VisibleLayer)
            {
                RefreshForCurrentLayer();
            }
        }

        private void SelectionService_CurrentLayerChanged(object sender, EventArgs e)
        {
            RefreshForCurrentLayer();
        }

        private void RefreshForCurrentLayer()
        {
            // Unhooks from the previous layer first. The handlers were attached only when its
            // ChannelDefinitions raised collection changes, so detaching is done under the same
            // test.
            if (currentLayer != null)
            {
                if (currentLayer.ChannelDefinitions is INotifyCollectionChanged channelDefinitions)
                {
                    channelDefinitions.CollectionChanged -= ChannelDefinitions_CollectionChanged;
                    if (properties != null)
                    {
                        properties.PropertyChanged -= AnalyticsProperties_PropertyChanged;
                    }

                    properties = null;
                    selectedModeGuid = null;
                }
            }

            // Becomes null when the current layer is not a multi-channel layer, and UpdateState
            // then removes the buttons.
            currentLayer = SelectionService.CurrentLayer as IMultiChannelVisibleLayer;

            if (currentLayer != null)
            {
                // Properties are fetched only for layers whose channel collection notifies
                // changes. For any other multi-channel layer, properties stays null and
                // UpdateState produces no buttons.
                if (currentLayer.ChannelDefinitions is INotifyCollectionChanged newChannelDefinitions)
                {
                    newChannelDefinitions.CollectionChanged += ChannelDefinitions_CollectionChanged;
                    // A null result leaves the panel empty until a PropertiesCreated event for
                    // this layer triggers another refresh.
                    properties = analyticsVisibleLayerPropertiesService.GetVisibleLayerProperties(currentLayer);
                    if (properties != null)
                    {
                        properties.PropertyChanged += AnalyticsProperties_PropertyChanged;
                    }
                }
            }
            UpdateState();
        }

        private void AnalyticsProperties_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these two properties change which buttons exist or which channels belong to a
            // group; any other property change is ignored.
            if (e.PropertyName == nameof(IAnalyticsVisibleLayerProperties.ChannelGroups)
                || e.PropertyName == nameof(IAnalyticsVisibleLayerProperties.ChannelProperties))
            {
                UpdateState();
            }
        }

        private void ChannelDefinitions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateState();
        }

        /// <summary>
        /// The order of steps is required: the mapping keys come from UpdateModeButtons,
        /// UpdateGroupMappings indexes by those keys, and DetermineDefaultGroup reaches SelectMode,
        /// which reads the filled mapping.
        /// </summary>
        private void UpdateState()
        {
            channelGroupMapping.Clear();
            
            if (currentLayer != null)
            {
                UpdateModeButtons();
                UpdateGroupMappings();
                DetermineDefaultGroup();
            }
            else
            {
                ModeButtons = new List<ModeButtonViewModel>().AsReadOnly();
            }
        }

        /// <summary>
        /// The buttons were just rebuilt, so the stored group's button is marked explicitly.
        /// SelectMode skips its work when that group is already selectedModeGuid. The Guid? is
        /// boxed as a plain Guid, so the cast in SelectMode succeeds.
        /// </summary>
        private void DetermineDefaultGroup()
        {
            if(properties != null)
            {
                Guid? defaultGuid = properties.SelectedChannelGroupGuid;
                if (defaultGuid != null)
                {
                    SelectModeButton(defaultGuid.Value);
                    SelectMode(defaultGuid);
                }
            }
        }

        private void SelectModeButton(Guid defaultGuid)
        {
            foreach (var modeButton in ModeButtons)
            {
                // At most one button ends up selected; none is selected when no button has that
                // Guid.
                modeButton.IsSelected = modeButton.GroupGuid == defaultGuid;
            }
        }

        private void UpdateGroupMappings()
        {
            if (properties != null)
            {
                // A channel is added to group G's list only if its properties name G and the layer
                // has a definition with the same Guid. Each such group must be among
                // ChannelGroups, because the indexer throws for an unknown key.
                foreach (var kvp in properties.ChannelProperties)
                {
                    if (kvp.Value.ChannelGroupGuid != null)
                    {
                        IChannelDefinition channel = currentLayer.ChannelDefinitions.FirstOrDefault(o => o.Guid == kvp.Key);
                        if (channel != null)
                        {
                            channelGroupMapping[kvp.Value.ChannelGroupGuid.Value].Add(channel);
                        }
                    }
                }

                foreach (var group in channelGroupMapping)
                {
                    // Buttons start disabled, so a group with no channels on this layer keeps its
                    // button disabled.
                    if (group.Value.Count > 0)
                    {
                        var modeButton = ModeButtons.FirstOrDefault(o => o.GroupGuid == group.Key);
                        if (modeButton != null)
                        {
                            modeButton.IsEnabled = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds one button per group, in ChannelGroups order, and seeds an empty mapping list for
        /// each. Group Guids must be unique, because Dictionary.Add throws on a repeated key.
        /// </summary>
        private void UpdateModeButtons()
        {
            var tempList = new List<ModeButtonViewModel>();
            if (properties != null)
            {
                foreach (var group in properties.ChannelGroups)
                {
                    tempList.Add(new ModeButtonViewModel()
                    {
                        SelectModeCommand = new Plugins.ViewModels.MapsCommand(SelectMode),
                        Content = group.DisplayName,
                        GroupGuid = group.Guid,
                        IsEnabled = false,
                        IsSelected = false
                    });
                    channelGroupMapping.Add(group.Guid, new List<IChannelDefinition>());
                }
            }
            // Replacing the whole collection raises a ModeButtons change, so the bound view picks
            // up the new buttons.
            ModeButtons = tempList.AsReadOnly();
        }

        /// <summary>
        /// Called by a button's command with its boxed GroupGuid, and by DetermineDefaultGroup.
        /// Reselecting the active group does nothing. properties is non-null on both paths: buttons
        /// exist only when properties was set, and DetermineDefaultGroup checks it.
        /// </summary>
        public void SelectMode(object param)
        {
            Guid modeGuid = (Guid)param;
            if (!selectedModeGuid.HasValue || modeGuid != selectedModeGuid.Value)
            {
                // The visible elements are captured as a deferred query. TurnOnMode enumerates it
                // before TurnOffOtherModes hides the previous group's channels; in the other order
                // the query would find nothing visible. With no previous mode, the value is null
                // and no channel is made visible.
                IEnumerable<Element> prevModeSelectedElements = selectedModeGuid.HasValue ? GetSelectedElements(selectedModeGuid) : null;
                TurnOnMode(modeGuid, prevModeSelectedElements);
                TurnOffOtherModes(modeGuid);
                selectedModeGuid = modeGuid;
                properties.SelectedChannelGroupGuid = modeGuid;
                SelectModeButton(modeGuid);
            }
        }

        /// <summary>
        /// Returns the elements of the visible channels in the given group as a lazy query that is
        /// evaluated on enumeration. An unknown group, a null Guid or missing properties give an
        /// empty list.
        /// </summary>
        private IEnumerable<Element> GetSelectedElements(Guid? modeGuid)
        {
            IEnumerable<Element> selectedElements = new List<Element>();
            if (modeGuid != null)
            {
                if(properties != null)
                { 
                    foreach (var groupGuid in channelGroupMapping.Keys)
                    {
                        if (modeGuid.Value == groupGuid)
                        {
                            selectedElements = channelGroupMapping[groupGuid].Where(o => o.IsVisible == true).Select(o => GetElementOfChannel(o.Guid));
                        }
                    }
                }
            }
            return selectedElements;
        }

        /// <summary>
        /// Every channel in channelGroupMapping was found through a ChannelProperties key, so this
        /// lookup succeeds while the mapping matches the properties.
        /// </summary>
        private Element GetElementOfChannel(Guid channelGuid)
        {
            return properties.ChannelProperties[channelGuid].Element;
        }

        /// <summary>
        /// Every channel of every other group becomes hidden and unselectable.
        /// </summary>
        private void TurnOffOtherModes(Guid selectedModeGuid)
        {
            foreach (var groupGuid in channelGroupMapping.Keys)
            {
                if (selectedModeGuid != groupGuid)
                {
                    foreach (var channel in channelGroupMapping[groupGuid])
                    {
                        channel.IsVisible = false;
                        channel.IsSelectable = false;
                    }
                }
            }
        }

        /// <summary>
        /// Every channel of the group becomes selectable. Only channels whose element was visible
        /// in the previous mode are made visible, and the rest keep their current visibility.
        /// Example: if the old mode showed elements X and Y, the new group's channels for X and Y
        /// turn visible. modeGuid must be a mapping key, or the indexer throws.
        /// </summary>
        private void TurnOnMode(Guid modeGuid, IEnumerable<Element> elements)
        {
            foreach (var channel in channelGroupMapping[modeGuid])
            {
                channel.IsSelectable = true;
                if (elements != null && elements.Contains(GetElementOfChannel(channel.Guid)))
                {
                    channel.IsVisible = true;
                }
            }
        }
    }
}
