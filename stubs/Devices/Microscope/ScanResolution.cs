// Stand-in for the microscope managers (host microscope API, TEM manager): not the real product.
using System;

namespace Fei.Applications.Perseus.Plugin.TEM.Manager
{
    /// <summary>A scan resolution in pixels; equal by value.</summary>
    public struct ScanResolution : IEquatable<ScanResolution>
    {
        public ScanResolution(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }

        public int Height { get; }

        public bool Equals(ScanResolution other) => Width == other.Width && Height == other.Height;

        public override bool Equals(object obj) => obj is ScanResolution other && Equals(other);

        public override int GetHashCode() => (Width * 397) ^ Height;

        public override string ToString() => $"{Width} x {Height}";
    }
}
