// Stand-in for the maker's math library (BSE calibration curve): not the real product.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Nano.MathLib
{
    public static class BseCalibrationCurveFactory
    {
        /// <summary>A piecewise linear curve through the mappings, through (0, 0) and (100, 100) at the ends.</summary>
        public static IBseCalibrationCurve ComputeCalibrationCurveFromBseCalibrationMappings(IEnumerable<BseCalibrationMapping> mappings)
        {
            if (mappings == null)
            {
                throw new ArgumentNullException(nameof(mappings));
            }

            return new PiecewiseLinearCurve(mappings.ToList());
        }

        private class PiecewiseLinearCurve : IBseCalibrationCurve
        {
            private readonly double[] measured;
            private readonly double[] calibrated;

            public PiecewiseLinearCurve(List<BseCalibrationMapping> mappings)
            {
                var points = mappings.GroupBy(m => m.MeasuredBsePercent)
                    .Select(g => new { X = g.Key, Y = g.Average(m => m.CalibratedBsePercent) })
                    .Where(p => p.X > 0d && p.X < 100d)
                    .OrderBy(p => p.X)
                    .ToList();
                measured = new[] { 0d }.Concat(points.Select(p => p.X)).Concat(new[] { 100d }).ToArray();
                calibrated = new[] { 0d }.Concat(points.Select(p => p.Y)).Concat(new[] { 100d }).ToArray();
            }

            public byte GetCalibratedBse8Bit(byte value)
            {
                return (byte)System.Math.Round(Calibrate(value * 100d / byte.MaxValue) * byte.MaxValue / 100d);
            }

            public ushort GetCalibratedBse16Bit(ushort value)
            {
                return (ushort)System.Math.Round(Calibrate(value * 100d / ushort.MaxValue) * ushort.MaxValue / 100d);
            }

            private double Calibrate(double percent)
            {
                var i = 1;
                while (i < measured.Length - 1 && percent > measured[i])
                {
                    i++;
                }

                var result = Nano.Math.Math.Interpolate(percent, measured[i - 1], calibrated[i - 1], measured[i], calibrated[i]);
                return System.Math.Max(0d, System.Math.Min(100d, result));
            }
        }
    }
}
