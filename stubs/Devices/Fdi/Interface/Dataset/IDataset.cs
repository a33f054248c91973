// Stand-in for the analytics device interface (FDI): not the real product.
using System;
using System.Collections.Generic;
using Fdi.Interface.Dataset.AcquisitionReporter;
using Fdi.Interface.Dataset.Parameters;
using Fdi.Interface.Dataset.Results;

namespace Fdi.Interface.Dataset
{
    public enum SetupState
    {
        NotSetup,
        PartlySetup,
        Setup
    }

    /// <summary>One acquisition dataset of a device: parameters, setup, acquisition and results.</summary>
    public interface IDataset
    {
        Guid Id { get; }

        IDataSetParameters Parameters { get; }

        IResults Results { get; }

        IAcquisitionReporter AcquisitionReporter { get; }

        SetupState State { get; }

        bool CanSetup { get; }

        string SetupHint { get; }

        event EventHandler SetupHintChanged;

        bool CanAcquire { get; }

        event EventHandler CanAcquireChanged;

        string CanAcquireHint { get; }

        event EventHandler CanAcquireHintChanged;

        ISetupResult Setup();

        void Reset();

        /// <summary>Acquires one tile; returns the ids of its image results.</summary>
        IList<Guid> Acquire(IAcquisitionParameters acquisitionParameters);

        void Stop();

        void StartBatchAcquisition();

        void StopBatchAcquisition();
    }
}
