// Stand-in for the maker's unit library (percentage): not the real product.
using System;
using System.Globalization;

namespace Fei.Types
{
    /// <summary>A percentage (RawValue 50 is 50 %); equal by value.</summary>
    public class Percentage : IEquatable<Percentage>
    {
        /// <summary>The shared zero instance.</summary>
        public static readonly Percentage Zero = new Percentage(0d);

        public Percentage(double rawValue)
        {
            RawValue = rawValue;
        }

        public double RawValue { get; }

        public bool Equals(Percentage other) => !(other is null) && RawValue.Equals(other.RawValue);

        public override bool Equals(object obj) => Equals(obj as Percentage);

        public override int GetHashCode() => RawValue.GetHashCode();

        public override string ToString() => RawValue.ToString(CultureInfo.CurrentCulture) + " %";
    }
}
