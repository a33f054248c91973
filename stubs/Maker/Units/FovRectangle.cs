// Stand-in for the maker's unit library (rotated stage rectangle): not the real product.
namespace Fei.Applications.Perseus.Base.Types
{
    /// <summary>A rectangle on the stage: centre X and Y, size, and rotation.</summary>
    public class FovRectangle
    {
        public FovRectangle(Length x, Length y, Length width, Length height, Angle angle)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
            Angle = angle;
        }

        public Length X { get; }

        public Length Y { get; }

        public Length Width { get; }

        public Length Height { get; }

        public Angle Angle { get; }

        /// <summary>The rotation as a plain plug-in side value.</summary>
        public Fei.Types.AngleValue RotationAngle => new Fei.Types.AngleValue(Angle.Radians);
    }
}
