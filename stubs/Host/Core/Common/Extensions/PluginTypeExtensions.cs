// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Common.Extensions
{
    using Fei.Applications.Perseus.Base.Types;
    using Fei.Types;

    /// <summary>
    /// Converts between the plug-in API's plain values (metres, radians) and the unit types.
    /// </summary>
    public static class PluginTypeExtensions
    {
        public static Length ToBaseType(this LengthValue value)
        {
            return Length.FromMeters(value.Meters);
        }

        public static LengthValue ToPluginType(this Length value)
        {
            return new LengthValue(value.Meters);
        }

        public static Angle ToBaseType(this AngleValue value)
        {
            return Angle.FromRadians(value.Radians);
        }

        public static AngleValue ToPluginType(this Angle value)
        {
            return new AngleValue(value.Radians);
        }

        public static Position ToBaseType(this PositionValue value)
        {
            return new Position(
                ToLength(value.X), ToLength(value.Y), ToLength(value.Z),
                ToAngle(value.R), ToAngle(value.T), ToAngle(value.B));
        }

        public static PositionValue ToPluginType(this Position value)
        {
            return new PositionValue(
                value.X?.Meters, value.Y?.Meters, value.Z?.Meters,
                value.R?.Radians, value.T?.Radians, value.B?.Radians);
        }

        private static Length? ToLength(double? meters)
        {
            return meters.HasValue ? Length.FromMeters(meters.Value) : (Length?)null;
        }

        private static Angle? ToAngle(double? radians)
        {
            return radians.HasValue ? Angle.FromRadians(radians.Value) : (Angle?)null;
        }
    }
}
