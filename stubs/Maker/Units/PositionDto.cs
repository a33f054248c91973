// Stand-in for the maker's unit library (position as plain numbers, for transfer): not the real product.
using Fei.Applications.Perseus.Base.Types;

namespace Fei.Types.DataTransferObjects
{
    /// <summary>A stage position as plain numbers (meters, radians).</summary>
    public class PositionDto
    {
        public double? X { get; set; }

        public double? Y { get; set; }

        public double? Z { get; set; }

        public double? R { get; set; }

        public double? T { get; set; }

        public static PositionDto From(Position position)
        {
            return new PositionDto
            {
                X = position.X?.Meters, Y = position.Y?.Meters, Z = position.Z?.Meters, R = position.R?.Radians, T = position.T?.Radians
            };
        }
    }
}
