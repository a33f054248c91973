/*
 * Read-only pair of a stage position and a display label, such as "Fiducial 3" as
 * PositionsCalculator builds it.
 */
using Fei.Applications.Perseus.Base.Types;

namespace Maps.Analytics.Plugin.Common.PositionCalculator
{
    public class FiducialPosition
    {
        public Position Position { get; }
        public string Name { get; }

        public FiducialPosition(Position position, string name)
        {
            Position = position;
            Name = name;
        }
    }
}
