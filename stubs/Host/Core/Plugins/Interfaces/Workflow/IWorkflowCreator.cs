// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces.Workflow
{
    /// <summary>
    /// Handed to workflow factories by the host; the plug-in does not use it.
    /// </summary>
    public interface IWorkflowCreator
    {
    }
}
