// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces.Services
{
    using System;

    /// <summary>
    /// Takes the add-ons plug-ins put into the host's menus.
    /// </summary>
    public interface IMenuPopulationService
    {
        /// <param name="menuName">The host menu, e.g. "mainViewerContextMenu" or "menuBar".</param>
        /// <param name="pluginGuid">The plug-in adding it.</param>
        /// <param name="addonFactory">Creates the add-on's view (a WPF element; object keeps this API WPF-free) for a menu instance.</param>
        void RegisterMenuAddon(string menuName, Guid pluginGuid, Func<Guid, object> addonFactory);
    }
}
