// Stand-in shared by the device stand-ins (FDI devices, Velox): not the real product.
using System;
using Fdi.Interface.Dataset.AcquisitionReporter;
using Maps.Analytics.Velox.Interface.AcquisitionReporter;

namespace Maps.Stubs.Devices
{
    /// <summary>Reports a dataset's acquisition state, in the FDI and in the Velox terms.</summary>
    public class StandInAcquisitionReporter : IAcquisitionReporter, IVeloxAcquisitionReporter
    {
        private bool hasAcquired;

        public event EventHandler StateChanged;

        public event EventHandler DescriptionChanged;

        public AcquisitionState AcquisitionState { get; private set; } = AcquisitionState.Idle;

        VeloxAcquisitionState IVeloxAcquisitionReporter.AcquisitionState
        {
            get
            {
                switch (AcquisitionState)
                {
                    case AcquisitionState.Acquiring:
                    case AcquisitionState.Processing:
                        return VeloxAcquisitionState.Acquiring;
                    case AcquisitionState.Stopping:
                        return VeloxAcquisitionState.Stopping;
                    case AcquisitionState.Cancelled:
                    case AcquisitionState.Error:
                        return VeloxAcquisitionState.Stopped;
                    default:
                        return hasAcquired ? VeloxAcquisitionState.Finished : VeloxAcquisitionState.None;
                }
            }
        }

        public string Description { get; private set; } = "Idle";

        public TimeSpan EstimatedTime { get; set; }

        public void Report(AcquisitionState state, string description)
        {
            hasAcquired |= state == AcquisitionState.Acquiring;
            if (description != Description)
            {
                Description = description;
                DescriptionChanged?.Invoke(this, EventArgs.Empty);
            }

            if (state != AcquisitionState)
            {
                AcquisitionState = state;
                StateChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
