// Stand-in for the Velox analytics library: not the real product.
using System;
using Maps.Analytics.Velox.Interface.AcquisitionReporter;
using Maps.Analytics.Velox.Interface.Dataset.Results;

namespace Maps.Analytics.Velox.Interface.Dataset
{
    public enum VeloxSetupState
    {
        NotSetup,
        Setup,
        Failed
    }

    /// <summary>One Velox dataset; the manager sets it up and acquires on it.</summary>
    public interface IVeloxDataset
    {
        Guid Id { get; }

        VeloxSetupState State { get; }

        bool CanSetup { get; }

        string SetupHint { get; }

        event EventHandler SetupHintChanged;

        bool CanAcquire { get; }

        event EventHandler CanAcquireChanged;

        string CanAcquireHint { get; }

        event EventHandler CanAcquireHintChanged;

        IVeloxAcquisitionReporter AcquisitionReporter { get; }

        IVeloxResults Results { get; }

        void Reset();
    }
}
