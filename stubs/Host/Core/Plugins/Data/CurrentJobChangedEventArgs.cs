// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Data
{
    using System;
    using Maps.Plugins.Interfaces;

    public class CurrentJobChangedEventArgs : EventArgs
    {
        public CurrentJobChangedEventArgs(IJob previousJob, IJob currentJob)
        {
            PreviousJob = previousJob;
            CurrentJob = currentJob;
        }

        public IJob PreviousJob { get; }

        public IJob CurrentJob { get; }
    }
}
