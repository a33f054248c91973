// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces.Controls
{
    using System;
    using System.Windows.Controls;
    using Maps.Plugins.ViewModels.Interfaces;

    /// <summary>
    /// A settings tab over a view and the settings model it shows.
    /// </summary>
    public class SettingsTabControlPlugin : ISettingsTabControl
    {
        /// <param name="requiresRestart">True when applied changes take effect only after a restart.</param>
        public SettingsTabControlPlugin(Control view, Guid pluginGuid, string header, ISettings settings, bool requiresRestart)
        {
            Control = view;
            PluginGuid = pluginGuid;
            Header = header;
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }
        }

        public Control Control { get; }

        public Guid PluginGuid { get; }

        public string Header { get; }
    }
}
