/*
 * Converts analytics provider kinds to FdiType values and back as extension methods. Any value a
 * switch does not name throws ArgumentOutOfRangeException. The two directions do not mirror each
 * other for Velox, so a round trip starting from that provider does not return the value it
 * started with.
 */
using System;

namespace Maps.Analytics.Plugin.Common
{
    public static class AnalyticsProviderTypeConversion
    {
        public static FdiType ToFdiType(this AnalyticsProviderType analyticsProviderType)
        {
            switch (analyticsProviderType)
            {
                case AnalyticsProviderType.None: 
                    return FdiType.None;
                // Velox maps to FdiType.None, so Velox.ToFdiType().ToAnalyticsProviderType()
                // yields AnalyticsProviderType.None.
                case AnalyticsProviderType.Velox:
                    return FdiType.None;
                case AnalyticsProviderType.Bruker: 
                    return FdiType.Bruker;
                case AnalyticsProviderType.Simulator: 
                    return FdiType.Simulator;
                default:
                    throw new ArgumentOutOfRangeException(nameof(analyticsProviderType), analyticsProviderType, null);
            }
        }
        
        public static AnalyticsProviderType ToAnalyticsProviderType(this FdiType fdiType)
        {
            switch (fdiType)
            {
                case FdiType.None: 
                    return AnalyticsProviderType.None;
                case FdiType.Bruker:
                    return AnalyticsProviderType.Bruker;
                // The reverse direction does name Velox, so FdiType.Velox converts to
                // AnalyticsProviderType.Velox.
                case FdiType.Velox:
                    return AnalyticsProviderType.Velox;
                case FdiType.Simulator:
                    return AnalyticsProviderType.Simulator;
                default:
                    throw new ArgumentOutOfRangeException(nameof(fdiType), fdiType, null);
            }
        }
    }
}
