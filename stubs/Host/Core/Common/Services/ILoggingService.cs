// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Common.Services
{
    using System;

    /// <summary>
    /// The host's log.
    /// </summary>
    public interface ILoggingService
    {
        void LogInfo(string message, string originator);

        void LogWarning(string message, string originator, Exception exception = null);

        void LogError(string message, string originator, Exception exception = null);

        void LogTrace(string message, string originator);
    }
}
