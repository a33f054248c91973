// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces.Workflow
{

    /// <summary>
    /// One step of a workflow.
    /// </summary>
    public interface IWorkflowStep
    {
        string Name { get; }

        bool SkipStep { get; }

        bool IsCompleted { get; set; }

        bool IsLocked { get; set; }

        /// <summary>
        /// Asked before leaving the step; false keeps the workflow on it.
        /// </summary>
        bool RequestLeaveStep(WorkflowStepDirection direction);
    }
}
