// Stand-in for the maker's performance log service: not the real product.
using System;

namespace Rendario.Applications.Common.Services.PerformanceLoggingService
{
    public interface IPerformanceLoggingService
    {
        /// <summary>Starts timing; the returned log writes the elapsed time when disposed.</summary>
        IPerformanceLog Log(string tag, string originator, params string[] parameters);

        void LogExplicitTime(string message, string originator, TimeSpan elapsed);
    }
}
