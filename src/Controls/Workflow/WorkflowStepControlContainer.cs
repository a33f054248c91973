/*
 * Pairs a workflow step with the WPF Control that shows it, and reports the analytics plugin's id.
 * Both the step and the control are fixed in the constructor.
 */
using System.Windows.Controls;
using Maps.Analytics.Plugin.Properties;
using Maps.Plugins.Interfaces.Workflow;
using Maps.Plugins.Services;
using System;

namespace Maps.Analytics.Plugin.Controls.Workflow
{
    public class WorkflowStepControlContainer : IWorkflowStepControlContainer
    {
        public Guid PluginGuid => PluginIds.AnalyticsPlugin;

        public Control Control { get; }
        public IWorkflowStep Step { get; }

        public WorkflowStepControlContainer(IWorkflowStep step, Control control)
        {
            Control = control;
            Step = step;
        }
    }
}
