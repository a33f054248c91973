// Stand-in for the host application's services (in memory, for an example host and tests): not the real product.
namespace Maps.Plugins.Services.Host
{
    using System;
    using Maps.Plugins.Interfaces;

    public class AnnotationLayer : Layer, IAnnotationLayer
    {
        public AnnotationLayer(string displayName, Guid pluginGuid)
            : base(displayName, pluginGuid)
        {
        }
    }
}
