// Stand-in for the Velox analytics library: not the real product.
using System;

namespace Maps.Analytics.Velox.Interface.AcquisitionReporter
{
    public enum VeloxAcquisitionState
    {
        None,
        Initializing,
        Acquiring,
        Stopping,
        Stopped,
        Finished
    }

    public interface IVeloxAcquisitionReporter
    {
        VeloxAcquisitionState AcquisitionState { get; }

        event EventHandler StateChanged;

        string Description { get; }

        event EventHandler DescriptionChanged;

        TimeSpan EstimatedTime { get; }
    }
}
