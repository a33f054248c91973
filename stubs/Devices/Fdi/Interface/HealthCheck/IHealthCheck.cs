// Stand-in for the analytics device interface (FDI): not the real product.
using System;

namespace Fdi.Interface.HealthCheck
{
    /// <summary>Active: connected and busy; Inactive: connected and idle; Error: failed.</summary>
    public enum HealthStatus
    {
        Inactive,
        Active,
        Error
    }

    public interface IHealthCheck
    {
        HealthStatus Status { get; }

        string Hint { get; }

        event EventHandler StatusChanged;

        event EventHandler HintChanged;
    }
}
