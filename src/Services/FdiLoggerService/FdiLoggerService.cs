using System;
using Fdi.Interface.ApplicationLogger;
using Maps.Common.Services;
using Rendario.Applications.Common.Services.PerformanceLoggingService;
using Maps.Common.Services.Logging;

namespace Maps.Analytics.Plugin.Services.FdiLoggerService
{
    /// <summary>
    /// FDI Logger Service implmenetation.
    /// Provides an interface for FDIs to send log data to Maps internal loggers using the IApplicationLogger interface from FDI libs.
    /// </summary>
    /// <see cref="IFdiLoggerService" />
    class FdiLoggerService : IFdiLoggerService, IApplicationLogger
    {
        /// <summary>
        /// Both services are resolved on every call, so log messages reach whatever implementation
        /// is registered at that time.
        /// </summary>
        private static ILoggingService LoggingService => MapsServices.GetService<ILoggingService>();
        private static IPerformanceLoggingService PerformanceLoggingService =>
            MapsServices.GetService<IPerformanceLoggingService>();

        /// <summary>
        /// Logs a message to the default log file - Maps.log
        /// </summary>
        /// <param name="message">The informative message to log.</param>
        /// <param name="originator">The name of the operating component, such as class method that logged this message</param>
        public void LogInfo(string message, string originator)
        {
            LoggingService.LogInfo(message, originator);
        }

        /// <summary>
        /// Logs a warning message to the default log file - Maps.log
        /// </summary>
        /// <param name="message">The informative message to log.</param>
        /// <param name="originator">The name of the operating component, such as class method that logged this message</param>
        public void LogWarn(string message, string originator = null)
        {
            // With this overload and the one below both having optional trailing parameters, a
            // call with only a message is ambiguous and will not compile; callers must pass a
            // second argument.
            LoggingService.LogWarning(message, originator);
        }

        /// <summary>
        /// Logs a warning message to the default log file - Maps.log
        /// </summary>
        /// <param name="message">The informative message to log.</param>
        /// <param name="exception">The exception that caused this warning</param>
        /// <param name="originator">The name of the operating component, such as class method that logged this message</param>
        public void LogWarn(string message, Exception exception = null, string originator = null)
        {
            // The argument order differs from LogWarn's own parameters: originator is passed
            // before exception.
            LoggingService.LogWarning(message, originator, exception);
        }

        /// <summary>
        /// Logs the specified error message to the default log file - Maps.log
        /// </summary>
        /// <param name="message">The informative message to log.</param>
        /// <param name="exception">The exception that caused this warning</param>
        /// <param name="originator">The name of the operating component, such as class method that logged this message</param>
        public void LogError(string message, Exception exception = null, string originator = null)
        {
            LoggingService.LogError(message, originator, exception);
        }

        /// <summary>
        /// Logs an operation duration to the performance log file - Maps.Performance.log
        /// </summary>
        /// <param name="message">The informative message to log.</param>
        /// <param name="timeSpan">Specifies the duration that was spent performing an operation.</param>
        /// <param name="originator">The name of the operating component, such as class method that logged this message</param>
        public void LogPerformance(string message, TimeSpan timeSpan, string originator = null)
        {
            // The driver measures the duration itself; it is logged as given rather than timed by
            // a performance log scope.
            PerformanceLoggingService.LogExplicitTime(message, originator, timeSpan);
        }
    }
}
