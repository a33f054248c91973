// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces.Workflow
{
    using System.Collections.Generic;

    /// <summary>
    /// A plug-in that offers workflows.
    /// </summary>
    public interface IWorkflowFactory
    {
        IList<IWorkflow> GetWorkflows();
    }
}
