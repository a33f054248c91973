// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces
{

    /// <summary>
    /// Copies a plug-in's data of a layer when the layer is exported to another project.
    /// </summary>
    public interface ILayerExportHandler
    {
    }
}
