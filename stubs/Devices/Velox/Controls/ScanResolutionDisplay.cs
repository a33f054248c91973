// Stand-in for the Velox analytics library: not the real product.
using System;
using Fei.Applications.Perseus.Plugin.TEM.Manager;

namespace Maps.Analytics.Velox.Controls
{
    /// <summary>A scan resolution as the Velox panel lists it; equal by resolution.</summary>
    public struct ScanResolutionDisplay : IEquatable<ScanResolutionDisplay>
    {
        public ScanResolutionDisplay(ScanResolution resolution)
        {
            Resolution = resolution;
        }

        public ScanResolution Resolution { get; }

        public bool Equals(ScanResolutionDisplay other) => Resolution.Equals(other.Resolution);

        public override bool Equals(object obj) => obj is ScanResolutionDisplay other && Equals(other);

        public override int GetHashCode() => Resolution.GetHashCode();

        public override string ToString() => $"{Resolution.Width} x {Resolution.Height}";
    }
}
