// Stand-in for the analytics device interface (FDI): not the real product.
using System;

namespace Fdi.Interface.Dataset.AcquisitionReporter
{
    public enum AcquisitionState
    {
        Idle,
        Acquiring,
        Processing,
        Stopping,
        Cancelled,
        Error
    }

    public interface IAcquisitionReporter
    {
        AcquisitionState AcquisitionState { get; }

        event EventHandler StateChanged;

        string Description { get; }

        event EventHandler DescriptionChanged;

        TimeSpan EstimatedTime { get; }
    }
}
