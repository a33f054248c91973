// Stand-in for the maker's unit library (length): not the real product.
using System;
using System.Globalization;

namespace Fei.Applications.Perseus.Base.Types
{
    /// <summary>A length, held in meters; equal by value.</summary>
    public struct Length : IEquatable<Length>, IComparable<Length>
    {
        /// <summary>Units of the (value, unit) constructor; Meter and Meters are the same unit.</summary>
        public enum LengthUnit
        {
            Meter,
            Meters = Meter,
            Millimeter,
            Micrometer,
            Nanometer
        }

        public Length(double value, LengthUnit unit)
        {
            Meters = value * Factor(unit);
        }

        public Length(double value, LinearUnit unit)
        {
            Meters = value * Factor(unit);
        }

        public double Meters { get; }

        public double Micrometers => Meters * 1e6;

        public static Length FromMeters(double meters) => new Length(meters, LinearUnit.Meters);

        public static Length FromMillimeters(double millimeters) => new Length(millimeters, LinearUnit.Millimeters);

        public static Length FromMicrometers(double micrometers) => new Length(micrometers, LinearUnit.Micrometers);

        public double GetValue(LinearUnit unit) => Meters / Factor(unit);

        private static double Factor(LinearUnit unit)
        {
            switch (unit)
            {
                case LinearUnit.Millimeters: return 1e-3;
                case LinearUnit.Micrometers: return 1e-6;
                case LinearUnit.Nanometers: return 1e-9;
                default: return 1d;
            }
        }

        private static double Factor(LengthUnit unit)
        {
            switch (unit)
            {
                case LengthUnit.Millimeter: return 1e-3;
                case LengthUnit.Micrometer: return 1e-6;
                case LengthUnit.Nanometer: return 1e-9;
                default: return 1d;
            }
        }

        public bool Equals(Length other) => Meters.Equals(other.Meters);

        public override bool Equals(object obj) => obj is Length other && Equals(other);

        public override int GetHashCode() => Meters.GetHashCode();

        public int CompareTo(Length other) => Meters.CompareTo(other.Meters);

        public override string ToString() => Micrometers.ToString(CultureInfo.InvariantCulture) + " µm";
    }
}
