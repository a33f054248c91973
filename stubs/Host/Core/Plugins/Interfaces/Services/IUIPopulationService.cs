// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces.Services
{
    using Maps.Plugins.Interfaces.Controls;

    /// <summary>
    /// Takes the controls plug-ins add to the host's UI (tabs, status bar items, workflow steps).
    /// </summary>
    public interface IUIPopulationService
    {
        void AddControl(IPluginControl control);
    }
}
