// Stand-in for the mineral-analysis server contract (NanominService.Interface): not the real product.
using System;

namespace NanominService.Interface
{
    /// <summary>Timeouts both ends of the connection use.</summary>
    public static class ServerTimeouts
    {
        public static readonly TimeSpan OpenTimeout = TimeSpan.FromSeconds(5);

        public static readonly TimeSpan CloseTimeout = TimeSpan.FromSeconds(5);

        public static readonly TimeSpan SendTimeout = TimeSpan.FromMinutes(1);

        public static readonly TimeSpan ReceiveTimeout = TimeSpan.FromMinutes(10);

        public static readonly TimeSpan InactivityTimeout = TimeSpan.FromMinutes(10);
    }
}
