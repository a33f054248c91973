/*
 * Pairs a stage position with the layer corner it marks. PositionsCalculator returns four of
 * these, clockwise from top left. Both properties are read-only after construction.
 */
using Fei.Applications.NanoMineral.BasicTypes.Models.StagePosition;
using Fei.Applications.Perseus.Base.Types;

namespace Maps.Analytics.Plugin.Common.PositionCalculator
{
    public class CornerStagePosition
    {
        public Position Position { get; }
        public CornerPosition CornerPosition { get; }
        public CornerStagePosition(Position position, CornerPosition cornerPosition)
        {
            Position = position;
            CornerPosition = cornerPosition;
        }
    }
}
