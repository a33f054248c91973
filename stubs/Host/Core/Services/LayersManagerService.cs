// Stand-in for the host application's services (in memory, for an example host and tests): not the real product.
namespace Maps.Plugins.Services.Host
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Fei.Applications.Perseus.Base.Types;
    using Fei.Types;
    using Maps.Common.Extensions;
    using Maps.Plugins.Interfaces;
    using Maps.Plugins.Interfaces.Services;

    /// <summary>
    /// The project's layers, in memory, with their events.
    /// </summary>
    public class LayersManagerService : ILayersManagerService
    {
        private readonly List<ILayer> layers = new List<ILayer>();

        public event EventHandler<LayerEventArgs> LayerAdded;

        public event EventHandler<LayerEventArgs> LayerRemoved;

        public event EventHandler<TileLayerEventArgs> TileLayerReset;

        public event EventHandler<TileLayerResizedEventArgs> TileLayerResized;

        public IEnumerable<ILayer> GetAllLayers()
        {
            return layers.ToList();
        }

        public ILayer FindLayer(Guid layerGuid)
        {
            return layers.FirstOrDefault(l => l.Guid == layerGuid);
        }

        /// <summary>
        /// Adds a layer made elsewhere (e.g. by a test or an example host).
        /// </summary>
        public T AddLayer<T>(T layer, ILayerGroup group = null) where T : ILayer
        {
            layers.Add(layer);
            group?.Children.Add(layer);
            LayerAdded?.Invoke(this, new LayerEventArgs(layer));
            return layer;
        }

        public ILayerGroup CreateLayerGroup(string name, ILayerGroup parent = null)
        {
            return AddLayer(new LayerGroup(name), parent);
        }

        public ITileLayer CreateNewTileLayer(TileLayerCreationParameters parameters)
        {
            var layer = new TileLayer(parameters.Name)
            {
                StagePosition = parameters.Position.ToPluginType(),
                LayerRotation = parameters.AreaRotation.ToPluginType(),
                Width = parameters.Width.ToPluginType(),
                Height = parameters.Height.ToPluginType()
            };
            layer.Columns = Math.Max(1, (int)Math.Ceiling(parameters.Width.Meters / layer.TileHfw.Meters));
            layer.Rows = Math.Max(1, (int)Math.Ceiling(parameters.Height.Meters / layer.TileHfw.Meters));
            return AddLayer(layer, parameters.TargetGroup);
        }

        public IAnnotationLayer CreateAnnotationLayer(string name, ILayerGroup group, Position location, Angle rotation, Length width, Length height,
            IAnnotationManager annotationManager, bool zoomedOut, bool isCustom, bool canReceiveDrawings)
        {
            var layer = new AnnotationLayer(name, annotationManager?.PluginGuid ?? Guid.Empty)
            {
                StagePosition = location.ToPluginType(),
                LayerRotation = rotation.ToPluginType(),
                Width = width.ToPluginType(),
                Height = height.ToPluginType()
            };
            annotationManager?.OnCreateNewAnnotationLayer(layer);
            return AddLayer(layer, group);
        }

        public void DeleteLayer(ILayer layer)
        {
            if (layers.Remove(layer))
            {
                foreach (var group in layers.OfType<ILayerGroup>())
                {
                    group.Children.Remove(layer);
                }

                LayerRemoved?.Invoke(this, new LayerEventArgs(layer));
            }
        }

        /// <summary>
        /// Discards a tile layer's acquired data (raises TileLayerReset).
        /// </summary>
        public void ResetTileLayer(ITileLayer tileLayer)
        {
            TileLayerReset?.Invoke(this, new TileLayerEventArgs(tileLayer));
        }

        /// <summary>
        /// Resizes a tile layer's grid (raises TileLayerResized); left and up say on which sides
        /// it changed.
        /// </summary>
        public void ResizeTileLayer(ITileLayer tileLayer, int columns, int rows, bool left, bool up)
        {
            var oldColumns = tileLayer.Columns;
            var oldRows = tileLayer.Rows;
            tileLayer.Columns = columns;
            tileLayer.Rows = rows;
            TileLayerResized?.Invoke(this, new TileLayerResizedEventArgs(tileLayer, oldColumns, oldRows, left, up));
        }
    }
}
