// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces.Controls
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A tab of the host's settings dialog.
    /// </summary>
    public interface ISettingsTabControl : IPluginControl
    {
        event EventHandler AreSettingsChanged;

        string Header { get; }

        bool IsValid { get; }

        bool IsDirty { get; }

        /// <summary>
        /// Applies the tab's settings; one result per settings model.
        /// </summary>
        IList<ApplySettingsResult> Apply();

        void ImportSettings();

        void RefreshSettings();
    }
}
