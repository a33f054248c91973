// Stand-in for the analytics device interface (FDI): not the real product.
using System;

namespace Fdi.Interface.ApplicationLogger
{
    /// <summary>The logger a device writes to; the plug-in implements it.</summary>
    public interface IApplicationLogger
    {
        void LogInfo(string message, string originator);

        void LogPerformance(string message, TimeSpan timeSpan, string originator);
    }
}
