// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces.Workflow
{
    public enum WorkflowStepDirection
    {
        None,
        Forward,
        Back
    }
}
