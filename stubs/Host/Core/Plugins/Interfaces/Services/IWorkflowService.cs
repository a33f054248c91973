// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces.Services
{
    using System;
    using System.Collections.Generic;
    using Maps.Plugins.Interfaces.Workflow;

    /// <summary>
    /// Keeps the workflows of all plug-ins and runs one at a time.
    /// </summary>
    public interface IWorkflowService
    {
        event EventHandler WorkflowStarted;

        event EventHandler WorkflowEnded;

        IWorkflow CurrentWorkflow { get; }

        bool WorkflowInProgress { get; }

        IEnumerable<IWorkflow> GetWorkflows();

        /// <summary>
        /// The workflow of the given type, or null.
        /// </summary>
        IWorkflow GetWorkflow(Type workflowType);

        void StartWorkflow(IWorkflow workflow);

        void ChangePanelSize(RequestedWorkflowPanelSize size);
    }
}
