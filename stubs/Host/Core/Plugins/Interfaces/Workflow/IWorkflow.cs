// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces.Workflow
{
    using System;

    /// <summary>
    /// A guided sequence of steps the host shows in its workflow panel.
    /// </summary>
    public interface IWorkflow
    {
        event EventHandler<StepChangedEventArgs> CurrentStepChanged;

        event EventHandler WorkflowFinished;

        string Name { get; }

        IWorkflowStep CurrentStep { get; set; }

        void StartWorkflow();

        void MoveNext();

        void EndWorkflow(bool interupt);
    }
}
