/*
 * Exports the analytics status bar entry under the analytics plugin id. Each instance builds its
 * view once, with a new view model as its data context.
 */
using System;
using System.ComponentModel.Composition;
using Maps.Analytics.Plugin.Properties;
using Maps.Plugins.Interfaces.Controls;

namespace Maps.Analytics.Plugin.Controls.StatusBarItem
{
    [ExportMetadata("Title", "")]
    [ExportStatusBarControl]
    class StatusBarItemControl : IStatusBarControl
    {
        public Guid PluginGuid => PluginIds.AnalyticsPlugin;
        public System.Windows.Controls.Control Control { get; } = new StatusBarItemView
        {
            DataContext = new StatusBarItemViewModel(),
        };
    }
}
