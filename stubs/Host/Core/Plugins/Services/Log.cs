// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Services
{
    using System;
    using Maps.Common.Services;

    /// <summary>
    /// Plug-in log: writes through the ILoggingService of MapsServices, resolved on every call.
    /// Nothing is written when no logging service is registered.
    /// </summary>
    public static class Log
    {
        private static ILoggingService LoggingService => MapsServices.GetService<ILoggingService>();

        public static void Info(string message)
        {
            LoggingService?.LogInfo(message, Originator.Plugin);
        }

        public static void Warning(string message, Exception exception = null)
        {
            LoggingService?.LogWarning(message, Originator.Plugin, exception);
        }

        public static void Error(string message, Exception exception = null)
        {
            LoggingService?.LogError(message, Originator.Plugin, exception);
        }

        public static void Trace(string message)
        {
            LoggingService?.LogTrace(message, Originator.Plugin);
        }
    }
}
