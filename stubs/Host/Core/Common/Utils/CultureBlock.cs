// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Common.Utils
{
    using System;
    using System.Globalization;
    using System.Threading;

    /// <summary>
    /// Switches the current thread's culture for the lifetime of a using block.
    /// </summary>
    public sealed class CultureBlock : IDisposable
    {
        private readonly CultureInfo previousCulture;
        private readonly CultureInfo previousUiCulture;

        private CultureBlock(CultureInfo culture)
        {
            previousCulture = Thread.CurrentThread.CurrentCulture;
            previousUiCulture = Thread.CurrentThread.CurrentUICulture;
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
        }

        public static CultureBlock UseInvariantCulture()
        {
            return new CultureBlock(CultureInfo.InvariantCulture);
        }

        public void Dispose()
        {
            Thread.CurrentThread.CurrentCulture = previousCulture;
            Thread.CurrentThread.CurrentUICulture = previousUiCulture;
        }
    }
}
