// Stand-in for the host application's services (in memory, for an example host and tests): not the real product.
namespace Maps.Plugins.Services.Host
{
    using System;
    using Maps.Plugins.Interfaces.Services;

    /// <summary>
    /// Runs every action at once on the calling thread (the stand-in host has no UI thread).
    /// </summary>
    public class DispatcherService : IDispatcherService
    {
        public void Invoke(Action action)
        {
            action();
        }

        public void BeginInvoke(Action action)
        {
            action();
        }
    }
}
