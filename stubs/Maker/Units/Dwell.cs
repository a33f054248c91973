// Stand-in for the maker's unit library (dwell time): not the real product.
using System;
using System.Globalization;

namespace Fei.Types
{
    /// <summary>A dwell time: the value as given (RawValue, in Unit); equal by length of time.</summary>
    public class Dwell : IEquatable<Dwell>
    {
        public Dwell(double value, TimeUnit unit)
        {
            RawValue = value;
            Unit = unit;
        }

        public Dwell(TimeSpan time)
            : this(time.TotalSeconds, TimeUnit.Seconds)
        {
        }

        public double RawValue { get; }

        public TimeUnit Unit { get; }

        public double Seconds => RawValue * Factor(Unit);

        public double GetValue(TimeUnit unit) => Seconds / Factor(unit);

        private static double Factor(TimeUnit unit)
        {
            switch (unit)
            {
                case TimeUnit.Milliseconds: return 1e-3;
                case TimeUnit.Microseconds: return 1e-6;
                case TimeUnit.Nanoseconds: return 1e-9;
                default: return 1d;
            }
        }

        public bool Equals(Dwell other) => !(other is null) && Seconds.Equals(other.Seconds);

        public override bool Equals(object obj) => Equals(obj as Dwell);

        public override int GetHashCode() => Seconds.GetHashCode();

        public override string ToString() => TimeSpan.FromSeconds(Seconds).ToString("c", CultureInfo.InvariantCulture);
    }
}
