// Stand-in for the host application's services (in memory, for an example host and tests): not the real product.
namespace Maps.Plugins.Services.Host
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Maps.Plugins.Interfaces.Services;
    using Maps.Plugins.Interfaces.Workflow;

    /// <summary>
    /// Keeps the workflows it is given and runs one at a time: StartWorkflow starts it, its
    /// WorkflowFinished (or EndCurrentWorkflow) ends it.
    /// </summary>
    public class WorkflowService : IWorkflowService
    {
        private readonly List<IWorkflow> workflows = new List<IWorkflow>();

        public event EventHandler WorkflowStarted;

        public event EventHandler WorkflowEnded;

        public IWorkflow CurrentWorkflow { get; private set; }

        public bool WorkflowInProgress => CurrentWorkflow != null;

        public RequestedWorkflowPanelSize PanelSize { get; private set; }

        public IEnumerable<IWorkflow> GetWorkflows()
        {
            return workflows.ToList();
        }

        public IWorkflow GetWorkflow(Type workflowType)
        {
            return workflows.FirstOrDefault(workflowType.IsInstanceOfType);
        }

        public void StartWorkflow(IWorkflow workflow)
        {
            if (WorkflowInProgress)
            {
                throw new InvalidOperationException($"The workflow '{CurrentWorkflow.Name}' is in progress.");
            }

            CurrentWorkflow = workflow;
            workflow.WorkflowFinished += OnWorkflowFinished;
            WorkflowStarted?.Invoke(this, EventArgs.Empty);
            workflow.StartWorkflow();
        }

        /// <summary>
        /// Ends the current workflow; interrupt tells it that it did not finish.
        /// </summary>
        public void EndCurrentWorkflow(bool interrupt)
        {
            var workflow = CurrentWorkflow;
            if (workflow == null)
            {
                return;
            }

            workflow.WorkflowFinished -= OnWorkflowFinished;
            CurrentWorkflow = null;
            PanelSize = RequestedWorkflowPanelSize.DefaultPanel;
            workflow.EndWorkflow(interrupt);
            WorkflowEnded?.Invoke(this, EventArgs.Empty);
        }

        public void ChangePanelSize(RequestedWorkflowPanelSize size)
        {
            PanelSize = size;
        }

        private void OnWorkflowFinished(object sender, EventArgs e)
        {
            EndCurrentWorkflow(false);
        }
    }
}
