/*
 * Stores stage positions for named BSE standards. It checks whether one is saved, reads the
 * current stage position, saves a new position and drives the stage to a standard;
 * StagePositionSaved signals saves.
 */
using System;
using Fei.Applications.Perseus.Base.Types;

namespace Maps.Analytics.Plugin.Services.BseStandardPositioningService
{
    public interface IBseStandardPositioningService
    {
        bool StandardHasPositionSaved(string bseStandardName);

        Position GetCurrentStagePosition();

        void DriveToStandard(string bseStandardName);

        void SaveStandardPositioning(Position newPosition, string standardName);

        event EventHandler StagePositionSaved;
    }
}
