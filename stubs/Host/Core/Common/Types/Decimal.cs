// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Common.Types
{
    using System;

    /// <summary>
    /// Comparisons of floating-point values.
    /// </summary>
    public static class Decimal
    {
        /// <summary>
        /// True when both values are equal once rounded to the given number of decimal places.
        /// </summary>
        public static bool DoubleEqualsWithPrecision(double first, double second, int decimals)
        {
            return Math.Round(first, decimals) == Math.Round(second, decimals);
        }
    }
}
