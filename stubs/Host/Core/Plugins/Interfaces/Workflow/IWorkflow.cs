// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces.Workflow
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A guided sequence of steps the host shows in its workflow panel.
    /// </summary>
    public interface IWorkflow
    {
        event EventHandler<StepChangedEventArgs> CurrentStepChanged;

        event EventHandler WorkflowFinished;

        Guid Id { get; }

        Guid PluginGuid { get; }

        string Name { get; }

        string Description { get; }

        IEnumerable<IWorkflowStep> Steps { get; set; }

        IWorkflowStep CurrentStep { get; set; }

        bool CanStartWorkflow { get; }

        string CantStartWorkflowReason { get; }

        void StartWorkflow();

        void MoveNext();

        bool NextStepAvailable();

        void MovePrevious();

        bool PreviousStepAvailable();

        void EndWorkflow(bool interupt);
    }
}
