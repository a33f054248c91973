/*
 * Lets the host treat annotation layers as this plugin's own only when a layer's PluginGuid equals
 * the analytics plugin id. Both checks accept a matching layer and reject every other one.
 */
using Maps.Plugins.Interfaces;
using Maps.Analytics.Plugin.Properties;
using System;

namespace Maps.Analytics.Plugin.Common
{
    public class AnalyticsAnnotationManager : IAnnotationManager
    {
        public string DisplayName => "Analytics Annotation Manager";

        public string AnnotationDefaultName => "Annotation";

        public Guid PluginGuid => PluginIds.AnalyticsPlugin;

        public bool CanServe(IAnnotationLayer layer)
        {
            if (layer.PluginGuid != PluginGuid)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Does nothing to the new layer; it only reports ownership, with the same test as
        /// CanServe.
        /// </summary>
        public bool OnCreateNewAnnotationLayer(IAnnotationLayer layer)
        {
            if (layer.PluginGuid != PluginGuid)
            {
                return false;
            }

            return true;
        }
    }
}
