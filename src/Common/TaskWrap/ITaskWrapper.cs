/*
 * Runs an action in a new Task and returns that task.
 */
using System;
using System.Threading.Tasks;

namespace Maps.Analytics.Plugin.Common.TaskWrap
{
    public interface ITaskWrapper
    {
        Task StartNew(Action actionToPerformInNewTask);
    }
}
