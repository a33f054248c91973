// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces
{
    using System;

    /// <summary>
    /// A plug-in's handler of the annotation layers it creates.
    /// </summary>
    public interface IAnnotationManager
    {
        Guid PluginGuid { get; }

        /// <summary>
        /// Called when a new annotation layer of this manager is created; false refuses it.
        /// </summary>
        bool OnCreateNewAnnotationLayer(IAnnotationLayer layer);
    }
}
