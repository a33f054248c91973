// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces.Services
{
    using System;

    /// <summary>
    /// The application's project life cycle.
    /// </summary>
    public interface IApplicationService
    {
        event EventHandler CurrentProjectChanging;

        event EventHandler CurrentProjectChanged;

        event EventHandler CurrentProjectWillBeSaved;
    }
}
