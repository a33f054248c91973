/*
 * Keeps analytics properties for multi-channel visible layers in step with their channel
 * definitions and datasets. Tile layers keep their properties on analytics layer data; other
 * layers keep them in a layer data cache. The service listens to layer add/remove and project
 * change events so that every multi-channel layer's ChannelDefinitions collection is subscribed
 * and mapped back to its layer in adapterCache. When a collection changes, the service adds or
 * removes channel properties and channel groups from the layer's analytics dataset. Copies of
 * properties made for stitched output or exported layers have their channel guids remapped by
 * matching display names.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Maps.Analytics.Plugin.PublicServices.AnalyticsProvider.Dataset;
using Maps.Analytics.Plugin.Services.AnalyticsLayerDataService;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.TileLayer.LayerData;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.VisibleLayerData;
using Maps.Plugins.Services;
using Maps.Plugins.Services.AnalyticsService;
using Maps.Plugins.Services.Layers.DataCache;
using Maps.Plugins.Services.ProjectDatabase.DataTransportObject;
using Maps.Analytics.Plugin.Properties;
using Log = Maps.Plugins.Services.Log;
using Maps.Common.Services;

namespace Maps.Analytics.Plugin.Services.AnalyticsVisibleLayerPropertiesService
{
    /// <summary>
    /// Carries the layer and the properties newly created for it when PropertiesCreated is raised.
    /// </summary>
    public class PropertiesCreatedEventArgs : EventArgs
    {
        public PropertiesCreatedEventArgs(IMultiChannelVisibleLayer visibleLayer, IAnalyticsVisibleLayerProperties properties)
        {
            VisibleLayer = visibleLayer;
            AnalyticsVisibleLayerProperties = properties;
        }

        public IMultiChannelVisibleLayer VisibleLayer { get; private set; }

        public IAnalyticsVisibleLayerProperties AnalyticsVisibleLayerProperties { get; private set; }
    }

    /// <summary>
    /// Event subscriptions are made in the constructor, so the layers manager, application and
    /// stitching services must be resolvable when it runs.
    /// </summary>
    public class AnalyticsVisibleLayerPropertiesService : IAnalyticsVisibleLayerPropertiesService
    {
        /// <summary>
        /// Holds properties for non-tile layers only; tile layer properties are read from and
        /// written to their analytics layer data.
        /// </summary>
        private readonly ILayerDataCache<AnalyticsVisibleLayerProperties> visibleLayerPropertiesCache;

        private ILayersManagerService LayersManagerService => MapsServices.GetService<ILayersManagerService>();

        private IAnalyticsLayerDataService AnalyticsLayerDataService => Maps.Analytics.Plugin.Services.AnalyticsServices.Get<IAnalyticsLayerDataService>();

        private IApplicationService ApplicationService => MapsServices.GetService<IApplicationService>();

        private IStitchingService StitchingService => MapsServices.GetService<IStitchingService>();

        /// <summary>
        /// Initializes a new instance of the <see cref="AnalyticsVisibleLayerPropertiesService"/> class.
        /// </summary>
        public AnalyticsVisibleLayerPropertiesService(IServiceLocator serviceLocator) : this(new VisibleLayerDataCache<AnalyticsVisibleLayerProperties>(PluginIds.AnalyticsPlugin, serviceLocator))
        {
        }

        /// <summary>
        /// Maps a ChannelDefinitions collection, which is the sender of CollectionChanged, back to
        /// the layer that owns it.
        /// </summary>
        private readonly Dictionary<object, IMultiChannelVisibleLayer> adapterCache = new Dictionary<object, IMultiChannelVisibleLayer>();

        /// <summary>
        /// Initializes a new instance of the <see cref="AnalyticsVisibleLayerPropertiesService"/> class.
        /// </summary>
        public AnalyticsVisibleLayerPropertiesService(ILayerDataCache<AnalyticsVisibleLayerProperties> propCache)
        {
            visibleLayerPropertiesCache = propCache;

            LayersManagerService.LayerRemoved += LayersManagerService_LayerRemoved;
            LayersManagerService.LayerAdded += LayersManagerService_LayerAdded;

            ApplicationService.CurrentProjectChanging += ApplicationService_CurrentProjectChanging;
            ApplicationService.CurrentProjectChanged += ApplicationService_CurrentProjectChanged;

            StitchingService.StitchingCompleted += StitchingService_StitchingCompleted;
        }

        /// <summary>
        /// Stitching output gets a copy of the source tile layer's properties, with channels
        /// remapped by display name. The copy is stored in the cache, so the output layer is
        /// handled as a non-tile layer.
        /// </summary>
        private void StitchingService_StitchingCompleted(object sender, Maps.Plugins.Interfaces.Services.StitchingCompletedEventArgs e)
        {
            if (e.OutputImageLayer != null)
            {
                var analyticsPropertiesClone = this.CopyAnalyticsProperties(e.SourceTileLayer, e.OutputImageLayer);

                if (analyticsPropertiesClone != null)
                {
                    // The cast requires the clone to be an AnalyticsVisibleLayerProperties
                    // instance, because the cache is typed to that class.
                    this.visibleLayerPropertiesCache.SetParameters(e.OutputImageLayer, (AnalyticsVisibleLayerProperties)analyticsPropertiesClone);
                    this.OnPropertiesCreated(e.OutputImageLayer, analyticsPropertiesClone);
                }
            }
        }

        /// <summary>
        /// Unsubscribes every layer of the closing project and empties the map, so the project that
        /// follows starts with no registrations.
        /// </summary>
        private void ApplicationService_CurrentProjectChanging(object sender, EventArgs args)
        {
            foreach (var l in this.LayersManagerService.GetAllLayers())
            {
                if (l is IMultiChannelVisibleLayer visibleLayer)
                {
                    ((INotifyCollectionChanged)visibleLayer.ChannelDefinitions).CollectionChanged -=
                        ChannelDefinitions_CollectionChanged;
                }
            }

            this.adapterCache.Clear();
        }

        /// <summary>
        /// Relies on CurrentProjectChanging having cleared adapterCache first; Dictionary.Add
        /// throws if the same collection is already a key.
        /// </summary>
        private void ApplicationService_CurrentProjectChanged(object sender, EventArgs args)
        {
            foreach (var l in this.LayersManagerService.GetAllLayers())
            {
                if (l is IMultiChannelVisibleLayer visibleLayer)
                {
                    ((INotifyCollectionChanged)visibleLayer.ChannelDefinitions).CollectionChanged +=
                        ChannelDefinitions_CollectionChanged;
                    adapterCache.Add(visibleLayer.ChannelDefinitions, visibleLayer);
                }
            }
        }
        /// <summary>
        /// A layer added while a project is open is registered the same way as the layers of a
        /// newly opened project.
        /// </summary>
        private void LayersManagerService_LayerAdded(object sender, LayerEventArgs args)
        {
            if (args.Layer is IMultiChannelVisibleLayer visibleLayer)
            {
                ((INotifyCollectionChanged)visibleLayer.ChannelDefinitions).CollectionChanged +=
                    ChannelDefinitions_CollectionChanged;
                adapterCache.Add(visibleLayer.ChannelDefinitions, visibleLayer);
            }
        }

        /// <summary>
        /// Undoes the registration made in LayersManagerService_LayerAdded; Remove simply returns
        /// false for a collection that was never registered.
        /// </summary>
        private void LayersManagerService_LayerRemoved(object sender, LayerEventArgs args)
        {
            if (args.Layer is IMultiChannelVisibleLayer visibleLayer)
            {
                ((INotifyCollectionChanged)visibleLayer.ChannelDefinitions).CollectionChanged -=
                    ChannelDefinitions_CollectionChanged;
                adapterCache.Remove(visibleLayer.ChannelDefinitions);
                // Tile layer properties live on their layer data rather than in the cache, so only
                // other layers' properties are dropped here.
                if (!(visibleLayer is ITileLayer))
                {
                    visibleLayerPropertiesCache.RemoveParameters(visibleLayer);
                }
            }
        }

        /// <summary>
        /// Runs only for layers whose analytics layer data has acquisition enabled and whose
        /// dataset is available. Properties are created on demand, and channel properties are added
        /// or removed to match the change. Any exception, including a sender missing from
        /// adapterCache, is logged and not rethrown.
        /// </summary>
        private void ChannelDefinitions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            try
            {
                var visibleLayer = adapterCache[sender];
                var layerData =
                    this.AnalyticsLayerDataService.GetLayerData(visibleLayer);

                if (layerData != null && layerData.IsAcquisitionEnabled)
                {
                    var dataset =
                        visibleLayer.GetAnalyticsDataset();

                    if (dataset != null)
                    {
                        // Passing true creates the properties and raises PropertiesCreated if they
                        // do not exist yet.
                        var vl =
                            this.GetVisibleLayerProperties(visibleLayer, true);

                        // Groups are compared only when the counts differ. For example, properties
                        // holding one group against a dataset holding three get the two groups
                        // whose guids are missing.
                        if (vl.ChannelGroups.Count != dataset.ChannelGroups.Count)
                        {
                            foreach (var group in dataset.ChannelGroups)
                            {
                                if (vl.ChannelGroups.FirstOrDefault(o => o.Guid == group.Guid) == null)
                                {
                                    vl.AddChannelGroup(new AnalyticsChannelGroup(group.DisplayName, group.Guid));
                                }
                            }
                        }
                        if (e.NewItems != null)
                        {
                            foreach (IChannelDefinition channel in e.NewItems)
                            {
                                // A channel that already has properties keeps them, and a channel
                                // with no matching dataset channel id gets none.
                                if (!vl.ChannelProperties.ContainsKey(channel.Guid))
                                {
                                    var voxelChannel = dataset.Channels.FirstOrDefault(o => o.Id == channel.Guid);

                                    if (voxelChannel != null)
                                    {
                                        // The metadata is cast to a concrete Dictionary<string,
                                        // object>; any other type throws, and the handler's catch
                                        // logs it.
                                        var element = ToElement((Dictionary<string, object>)voxelChannel.ChannelMetadata.Metadata);
                                        var groupGuid = voxelChannel.ChannelMetadata.ChannelGroupGuid;
                                        if (groupGuid.HasValue)
                                        {
                                            // The first grouped channel added decides the selected
                                            // group. For example, if a channel in group A is added
                                            // first and then one in group B, the B channel becomes
                                            // neither selectable nor visible. Channels without a
                                            // group keep their flags.
                                            if (!vl.SelectedChannelGroupGuid.HasValue)
                                            {
                                                vl.SelectedChannelGroupGuid = groupGuid;
                                            }
                                            channel.IsSelectable = groupGuid.Value == vl.SelectedChannelGroupGuid;
                                            channel.IsVisible = channel.IsSelectable;
                                        }
                                        vl.AddChannelProperties(channel.Guid, new AnalyticsChannelProperties(element, groupGuid));
                                    }
                                }
                            }
                        }

                        // Removed channels lose their properties; channel groups are left in place
                        // even when they no longer have channels.
                        if (e.OldItems != null)
                        {
                            foreach (IChannelDefinition channel in e.OldItems)
                            {
                                if (vl.ChannelProperties.ContainsKey(channel.Guid))
                                {
                                    vl.RemoveChannelProperties(channel.Guid);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Log.Error("Exception in AnalyticsVisibleLayerPropertiesService.ChannelDefinitions_CollectionChanged.", exception);
            }
        }

        /// <summary>
        /// Returns default(Element) when the key is missing, its value is empty, or parsing fails;
        /// a warning is logged only when parsing fails.
        /// </summary>
        private Element ToElement(Dictionary<string, object> metadata)
        {
            Element element = default(Element);

            if (metadata.ContainsKey("Element") && !String.IsNullOrEmpty((string)metadata["Element"]) && !Enum.TryParse(metadata["Element"].ToString(), out element))
            {
                Log.Warning($"Velox Element: {metadata["Element"]} could not parse to Element enum.");
            }

            return element;
        }

        /// <summary>
        /// Returns all visible layer properties associated with a visible layer and channel.
        /// </summary>
        /// <param name="visibleLayer">The visible layer the channel belongs to.</param>
        /// <param name="channelGuid">The channel.</param>
        /// <exception cref="ArgumentException">Thrown when no properties are found.</exception>
        /// <returns>The channel properties.</returns>
        public IAnalyticsChannelProperties GetChannelProperties(IMultiChannelVisibleLayer visibleLayer, Guid channelGuid)
        {
            // Throws in two cases: the layer has no properties, or the properties lack the
            // channel. Use TryGetChannelProperties when either case is expected.
            if (this.TryGetVisibleLayerProperties(visibleLayer, out var vl) && vl.ChannelProperties.ContainsKey(channelGuid))
            {
                return vl.ChannelProperties[channelGuid];
            }

            throw new ArgumentException($"VisibleLayer properties not found.", nameof(visibleLayer));
        }

        public IAnalyticsVisibleLayerProperties GetVisibleLayerProperties(IMultiChannelVisibleLayer visibleLayer)
        {
            return this.GetVisibleLayerProperties(visibleLayer, false);
        }

        /// <summary>
        /// Can return null even when create is true: tile layers with no analytics layer data get
        /// no properties. PropertiesCreated is raised only when this call creates the properties.
        /// </summary>
        private IAnalyticsVisibleLayerProperties GetVisibleLayerProperties(IMultiChannelVisibleLayer visibleLayer, bool create)
        {
            if (visibleLayer is ITileLayer tileLayer)
            {
                var layerData = this.AnalyticsLayerDataService.GetLayerData(tileLayer);
                if (layerData == null)
                {
                    return null;
                }

                if (layerData.AnalyticsVisibleLayerProperties == null && create)
                {
                    layerData.AnalyticsVisibleLayerProperties = new AnalyticsVisibleLayerProperties();
                    this.OnPropertiesCreated(visibleLayer, layerData.AnalyticsVisibleLayerProperties);
                }

                return layerData.AnalyticsVisibleLayerProperties;
            }

            // GetParameters is tried first so that PropertiesCreated fires only when
            // GetOrCreateParameters actually makes new properties.
            var result = this.visibleLayerPropertiesCache.GetParameters(visibleLayer);

            if (result == null && create)
            {
                result = visibleLayerPropertiesCache.GetOrCreateParameters(visibleLayer);
                this.OnPropertiesCreated(visibleLayer, result);
            }

            return result;
        }

        /// <summary>
        /// Returns true only when the layer has properties and they hold a non-null entry for the
        /// channel guid; otherwise result is null.
        /// </summary>
        public bool TryGetChannelProperties(IMultiChannelVisibleLayer visibleLayer, Guid channelGuid,
            out IAnalyticsChannelProperties result)
        {
            result = null;
            if (TryGetVisibleLayerProperties(visibleLayer, out var vl) && vl.ChannelProperties.ContainsKey(channelGuid))
            {
                result = vl.ChannelProperties[channelGuid];
            }

            return result != null;
        }

        /// <summary>
        /// Never creates properties and raises no event. Tile layers with no layer data give false.
        /// </summary>
        public bool TryGetVisibleLayerProperties(IMultiChannelVisibleLayer visibleLayer,
            out IAnalyticsVisibleLayerProperties result)
        {
            if (visibleLayer is ITileLayer tileLayer)
            {
                result = this.AnalyticsLayerDataService.GetLayerData(tileLayer)
                    ?.AnalyticsVisibleLayerProperties;
            }
            else
            {
                result = this.visibleLayerPropertiesCache.GetParameters(visibleLayer);
            }

            return result != null;
        }

        /// <summary>
        /// Raised after new properties are attached to a tile layer's data or stored in the cache,
        /// including properties copied to stitching output.
        /// </summary>
        public event EventHandler<PropertiesCreatedEventArgs> PropertiesCreated;

        private void OnPropertiesCreated(IMultiChannelVisibleLayer layer, IAnalyticsVisibleLayerProperties data)
        {
            this.PropertiesCreated?.Invoke(this, new PropertiesCreatedEventArgs(layer, data));
        }

        /// <summary>
        /// Returns a clone of the source properties with each channel's properties moved to the
        /// target channel that has the same display name. For example, properties under source guid
        /// G1 named "Fe" end up under the guid of the target channel named "Fe". Returns null if
        /// the source has no properties or any step throws.
        /// </summary>
        public IAnalyticsVisibleLayerProperties CopyAnalyticsProperties(IMultiChannelVisibleLayer sourceLayer, IMultiChannelVisibleLayer targetLayer)
        {
            IAnalyticsVisibleLayerProperties result = null;
            try
            {
                // Uses the non-creating lookup, so a source without properties gives null instead
                // of new empty properties.
                var analyticsVisibleLayerProperties = this.GetVisibleLayerProperties(sourceLayer);
                if (analyticsVisibleLayerProperties != null)
                {
                    // Clone the data.
                    result = (IAnalyticsVisibleLayerProperties)((ICloneable)analyticsVisibleLayerProperties).Clone();
                    // Fix Channel Guid.
                    var channelProperties = new Dictionary<Guid, Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.VisibleLayerData.IAnalyticsChannelProperties>(result.ChannelProperties);
                    // Every source guid is removed before any is re-added, so a target guid equal
                    // to a source guid keeps the properties added under it.
                    foreach (var channel in channelProperties)
                    {
                        result.RemoveChannelProperties(channel.Key);
                    }
                    foreach (var channel in channelProperties)
                    {
                        // First throws if the source layer lacks the channel or the target has no
                        // channel with the same display name; the catch then returns null.
                        // Duplicate names map to the first match.
                        var origChannelName =
                            sourceLayer.ChannelDefinitions.First(c => c.Guid == channel.Key).DisplayName;
                        var chanGuid = targetLayer.ChannelDefinitions.First(c => c.DisplayName == origChannelName).Guid;
                        result.AddChannelProperties(chanGuid, channel.Value);
                    }
                }
            }
            catch (Exception error)
            {
                Log.Error("Exception in AnalyticsVisibleLayerPropertiesService.CopyAnalyticsProperties.", error);
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Stores a copy of the analytics properties of an exported layer in the target project.
        /// </summary>
        /// <param name="sourceVisibleLayer">The source layer.</param>
        /// <param name="targetVisibleLayer">The target layer. For example, a flat image created from an image cube.</param>
        /// <param name="targetProjectConfigurationProvider">The target project configuration provider.</param>
        public void OnExportLayer(IMultiChannelVisibleLayer sourceVisibleLayer, IMultiChannelVisibleLayer targetVisibleLayer, IConfigurationProvider targetProjectConfigurationProvider)
        {
            // Tile layer targets are skipped because their properties are kept on analytics layer
            // data, not stored through the configuration provider.
            if (!(targetVisibleLayer is ITileLayer))
            {
                var analyticsPropertiesClone = this.CopyAnalyticsProperties(sourceVisibleLayer, targetVisibleLayer);

                if (analyticsPropertiesClone != null)
                {
                    // The copy is stored under the analytics plugin id in the target project's
                    // configuration and not in this service's cache.
                    targetProjectConfigurationProvider.StoreLayerData(PluginIds.AnalyticsPlugin, targetVisibleLayer, analyticsPropertiesClone);
                }
            }
        }
    }
}
