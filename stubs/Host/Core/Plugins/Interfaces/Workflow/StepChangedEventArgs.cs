// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces.Workflow
{
    using System;

    public class StepChangedEventArgs : EventArgs
    {
        public StepChangedEventArgs(WorkflowStepDirection direction)
        {
            Direction = direction;
        }

        public WorkflowStepDirection Direction { get; }
    }
}
