// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces
{
    /// <summary>
    /// A layer of annotations (e.g. fiducial marks) on the stage.
    /// </summary>
    public interface IAnnotationLayer : ILayer
    {
    }
}
