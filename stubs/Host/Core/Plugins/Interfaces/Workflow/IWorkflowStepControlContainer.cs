// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces.Workflow
{
    /// <summary>
    /// Pairs a workflow step with the control that shows it.
    /// </summary>
    public interface IWorkflowStepControlContainer : Maps.Plugins.Interfaces.Controls.IPluginControl
    {
    }
}
