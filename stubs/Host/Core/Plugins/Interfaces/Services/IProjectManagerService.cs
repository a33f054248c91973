// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces.Services
{
    using System;

    public interface IProjectManagerService
    {
        /// <summary>
        /// Raised after another project became the current one.
        /// </summary>
        event EventHandler<ProjectEventArgs> CurrentProjectPostChanged;
    }
}
