/*
 * Starts the given action with Task.Factory.StartNew on the current task scheduler and returns the
 * task without waiting for it.
 */
using System;
using System.Threading.Tasks;

namespace Maps.Analytics.Plugin.Common.TaskWrap
{
    public class TaskWrapper : ITaskWrapper
    {
        public Task StartNew(Action actionToPerformInNewTask)
        {
            return Task.Factory.StartNew(actionToPerformInNewTask);
        }
    }
}
