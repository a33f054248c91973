// Stand-in for the maker's performance log service (one timed entry): not the real product.
using System;
using System.Collections.Generic;

namespace Rendario.Applications.Common.Services.PerformanceLoggingService
{
    public interface IPerformanceLog : IDisposable
    {
        /// <summary>Parameters written with the entry.</summary>
        List<string> Parameter { get; }
    }
}
