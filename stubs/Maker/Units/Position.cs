// Stand-in for the maker's unit library (stage position): not the real product.
using System;

namespace Fei.Applications.Perseus.Base.Types
{
    /// <summary>A stage position: X, Y, Z lengths and R, T, B angles, each possibly absent; equal by value.</summary>
    public struct Position : IEquatable<Position>
    {
        public Position(Length? x, Length? y, Length? z = null, Angle? r = null, Angle? t = null, Angle? b = null)
        {
            X = x;
            Y = y;
            Z = z;
            R = r;
            T = t;
            B = b;
        }

        /// <summary>Lengths in meters, angles in radians.</summary>
        public Position(double? x, double? y, double? z = null, double? r = null, double? t = null, double? b = null)
            : this(ToLength(x), ToLength(y), ToLength(z), ToAngle(r), ToAngle(t), ToAngle(b))
        {
        }

        public Length? X { get; }

        public Length? Y { get; }

        public Length? Z { get; }

        public Angle? R { get; }

        public Angle? T { get; }

        public Angle? B { get; }

        private static Length? ToLength(double? meters) => meters.HasValue ? Length.FromMeters(meters.Value) : (Length?)null;

        private static Angle? ToAngle(double? radians) => radians.HasValue ? Angle.FromRadians(radians.Value) : (Angle?)null;

        public bool Equals(Position other) =>
            X.Equals(other.X) && Y.Equals(other.Y) && Z.Equals(other.Z) && R.Equals(other.R) && T.Equals(other.T) && B.Equals(other.B);

        public override bool Equals(object obj) => obj is Position other && Equals(other);

        public override int GetHashCode() => (X, Y, Z, R, T, B).GetHashCode();

        public override string ToString() => $"X={X}, Y={Y}, Z={Z}, R={R}, T={T}";
    }
}
