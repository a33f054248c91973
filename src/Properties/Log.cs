using System;
using Maps.Common.Services;
using Maps.Common.Services.Logging;

namespace Maps.Analytics.Plugin.Properties
{
    /// <summary>
    /// A handy static class for the plugin log
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// Resolved on every call, so messages go to whichever logging service is registered at
        /// that moment; nothing is cached.
        /// </summary>
        static ILoggingService LoggingService { get { return MapsServices.GetService<ILoggingService>(); } }

        /// <summary>
        /// Add info messages to the PluginLog
        /// </summary>
        /// <param name="logMessage"></param>
        public static void Info(string logMessage)
        {
            LoggingService.LogInfo(logMessage, Originator.AnalyticsPlugin);
        }

        /// <summary>
        /// Add warning messages to the PluginLog
        /// </summary>
        /// <param name="logMessage"></param>
        public static void Warn(string logMessage)
        {
            // Warnings carry no exception, so null is passed explicitly.
            LoggingService.LogWarning(logMessage, Originator.AnalyticsPlugin, null);
        }

        /// <summary>
        /// Add error messages to the PluginLog
        /// </summary>
        /// <param name="logMessage"></param>
        /// <param name="exception"></param>
        public static void Error(string logMessage, Exception exception = null )
        {
            // The exception is optional and may be null for errors without one.
            LoggingService.LogError(logMessage, Originator.AnalyticsPlugin, exception);
        }
    }
}
