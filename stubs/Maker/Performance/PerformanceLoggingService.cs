// Stand-in for the maker's performance log service: not the real product.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Rendario.Applications.Common.Services.PerformanceLoggingService
{
    /// <summary>Writes timed entries to <see cref="Trace"/>.</summary>
    public class PerformanceLoggingService : IPerformanceLoggingService
    {
        public IPerformanceLog Log(string tag, string originator, params string[] parameters)
        {
            return new TimedLog(this, tag, originator, parameters);
        }

        public void LogExplicitTime(string message, string originator, TimeSpan elapsed)
        {
            Trace.WriteLine($"PERF [{originator}] {message}: {elapsed.TotalMilliseconds:F1} ms");
        }

        private class TimedLog : IPerformanceLog
        {
            private readonly PerformanceLoggingService owner;
            private readonly string tag;
            private readonly string originator;
            private readonly Stopwatch stopwatch = Stopwatch.StartNew();
            private bool disposed;

            public TimedLog(PerformanceLoggingService owner, string tag, string originator, string[] parameters)
            {
                this.owner = owner;
                this.tag = tag;
                this.originator = originator;
                Parameter = new List<string>(parameters ?? new string[0]);
            }

            public List<string> Parameter { get; }

            public void Dispose()
            {
                if (disposed)
                {
                    return;
                }

                disposed = true;
                var parameters = Parameter.Count > 0 ? " (" + string.Join(", ", Parameter) + ")" : string.Empty;
                owner.LogExplicitTime(tag + parameters, originator, stopwatch.Elapsed);
            }
        }
    }
}
