// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces.Services
{
    using System;

    /// <summary>
    /// Runs actions on the UI thread.
    /// </summary>
    public interface IDispatcherService
    {
        void Invoke(Action action);

        void BeginInvoke(Action action);
    }
}
