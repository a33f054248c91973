// Stand-in for the maker's unit library (angle): not the real product.
using System;
using System.Globalization;

namespace Fei.Applications.Perseus.Base.Types
{
    /// <summary>An angle, held in radians; equal by value.</summary>
    public struct Angle : IEquatable<Angle>
    {
        /// <summary>The zero angle.</summary>
        public static readonly Angle Empty = new Angle(0d);

        private Angle(double radians)
        {
            Radians = radians;
        }

        public double Radians { get; }

        public double Degrees => Radians * 180d / System.Math.PI;

        public static Angle FromRadians(double radians) => new Angle(radians);

        public static Angle FromDegrees(double degrees) => new Angle(degrees * System.Math.PI / 180d);

        public bool Equals(Angle other) => Radians.Equals(other.Radians);

        public override bool Equals(object obj) => obj is Angle other && Equals(other);

        public override int GetHashCode() => Radians.GetHashCode();

        public override string ToString() => Degrees.ToString(CultureInfo.InvariantCulture) + "°";
    }
}
