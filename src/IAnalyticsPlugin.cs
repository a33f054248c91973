using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Workflow;

namespace Maps.Analytics.Plugin
{
    /// <summary>
    /// Interface for the Analytics Plugin. Shouldn't have defaults. Implemented by AnalyticsPlugin.
    /// </summary>
    public interface IAnalyticsPlugin : IPluginFactory,
        IServiceLocator,
        IPluginDescriptor,
        IWorkflowFactory,
        IPluginInteroperability
    {
        /// <summary>
        /// True when the plugin may be used under its licence.
        /// </summary>
        bool IsLicensed { get; }
    }
}
