// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.ViewModels.Interfaces
{
    using System;

    /// <summary>
    /// A plug-in's settings model behind a settings tab.
    /// </summary>
    public interface ISettings
    {
        event EventHandler AreSettingsChanged;
    }
}
