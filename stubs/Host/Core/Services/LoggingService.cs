// Stand-in for the host application's logging service: not the real product.
namespace Maps.Common.Services.Logging
{
    using System;

    /// <summary>
    /// Writes the log to the console, one line an entry.
    /// </summary>
    public class LoggingService : ILoggingService
    {
        public void LogInfo(string message, string originator)
        {
            Write("INFO", message, originator, null);
        }

        public void LogWarning(string message, string originator, Exception exception = null)
        {
            Write("WARN", message, originator, exception);
        }

        public void LogError(string message, string originator, Exception exception = null)
        {
            Write("ERROR", message, originator, exception);
        }

        public void LogTrace(string message, string originator)
        {
            Write("TRACE", message, originator, null);
        }

        private static void Write(string level, string message, string originator, Exception exception)
        {
            var line = $"{DateTime.Now:HH:mm:ss.fff} {level} [{originator}] {message}";
            Console.WriteLine(exception == null ? line : line + " | " + exception.GetType().Name + ": " + exception.Message);
        }
    }
}
