// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces.Services
{
    using System;
    using System.Collections.Generic;
    using Fei.Applications.Perseus.Base.Types;

    /// <summary>
    /// The project's layers: creation, lookup, removal and their events.
    /// </summary>
    public interface ILayersManagerService
    {
        event EventHandler<LayerEventArgs> LayerAdded;

        event EventHandler<LayerEventArgs> LayerRemoved;

        /// <summary>
        /// Raised when a tile layer's acquired data is discarded.
        /// </summary>
        event EventHandler<TileLayerEventArgs> TileLayerReset;

        event EventHandler<TileLayerResizedEventArgs> TileLayerResized;

        IEnumerable<ILayer> GetAllLayers();

        /// <summary>
        /// The layer with this id, or null.
        /// </summary>
        ILayer FindLayer(Guid layerGuid);

        ILayerGroup CreateLayerGroup(string name, ILayerGroup parent = null);

        ITileLayer CreateNewTileLayer(TileLayerCreationParameters parameters);

        IAnnotationLayer CreateAnnotationLayer(string name, ILayerGroup group, Position location, Angle rotation, Length width, Length height,
            IAnnotationManager annotationManager, bool zoomedOut, bool isCustom, bool canReceiveDrawings);

        void DeleteLayer(ILayer layer);
    }
}
