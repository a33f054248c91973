/*
 * Maps a ratio to a point between two bounds by linear interpolation; GetValue rounds the result
 * to an int. Ratios outside 0 to 1 are not clamped and extrapolate.
 */
using System;

namespace Maps.Analytics.Plugin.Common
{
    public class ValueRange
    {
        private bool invertedValues;

        private double lowPower { get; }
        private double highPower { get; }

        public ValueRange(double low, double high)
        {
            this.lowPower = low;
            this.highPower = high;
            this.invertedValues = this.lowPower > this.highPower;
        }

        public double GetExactValue(double powerRatio)
        {
            // With low 10, high 2 and ratio 0.25, this gives 2 + 8 * 0.75 = 8.
            if (this.invertedValues)
            {
                powerRatio = 1 - powerRatio;
                return this.highPower + (this.lowPower - this.highPower) * powerRatio;
            }
            else
            {
                return this.lowPower + (this.highPower - this.lowPower) * powerRatio;
            }
        }

        public int GetValue(double powerRatio)
        {
            // Math.Round defaults to banker's rounding, so 2.5 gives 2 and 3.5 gives 4.
            return (int) Math.Round(GetExactValue(powerRatio));
        }
    }
}
