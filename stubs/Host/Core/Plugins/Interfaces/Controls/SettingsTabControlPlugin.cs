// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Controls;
    using Maps.Plugins.ViewModels.Interfaces;

    /// <summary>
    /// A settings tab over a view and the settings model it shows; everything but the view and
    /// the header is handed on to the settings model.
    /// </summary>
    public class SettingsTabControlPlugin : ISettingsTabControl
    {
        private readonly ISettings settings;
        private readonly bool requiresRestart;

        /// <param name="requiresRestart">True when applied changes take effect only after a restart.</param>
        public SettingsTabControlPlugin(Control view, Guid pluginGuid, string header, ISettings settings, bool requiresRestart)
        {
            Control = view;
            PluginGuid = pluginGuid;
            Header = header;
            this.settings = settings ?? throw new ArgumentNullException(nameof(settings));
            this.requiresRestart = requiresRestart;
        }

        public event EventHandler AreSettingsChanged
        {
            add => settings.AreSettingsChanged += value;
            remove => settings.AreSettingsChanged -= value;
        }

        public Control Control { get; }

        public Guid PluginGuid { get; }

        public string Header { get; }

        public bool IsValid => settings.IsValid;

        public bool IsDirty => settings.IsDirty;

        public IList<ApplySettingsResult> Apply()
        {
            var result = settings.Apply();
            if (result == ApplySettingsResult.Success && requiresRestart)
            {
                result = ApplySettingsResult.RestartRequired;
            }

            return new List<ApplySettingsResult> { result };
        }

        public void ImportSettings()
        {
            settings.ImportSettings();
        }

        public void RefreshSettings()
        {
            settings.RefreshSettings();
        }
    }
}
