using System;

namespace Maps.Analytics.Plugin.Properties
{
    /// <summary>
    /// Contains all plugin id's
    /// </summary>
    public static class PluginIds
    {
        /// <summary>
        /// The id of the plugin
        /// </summary>
        public static Guid AnalyticsPlugin { get; } = new Guid("{8ff4687e-5925-4e7e-bc95-011bfd577261}");

        /// <summary>
        /// The sem plugin id
        /// </summary>
        public static Guid SemPlugin { get; } = new Guid("{bb3b6396-7dbc-41da-810a-32b583f4d214}");

        /// <summary>
        /// The tem plugin id
        /// </summary>
        public static Guid TemPlugin { get; } = new Guid("{9228DB87-59FE-48DB-819E-AF92F59751F5}");
    }
}
