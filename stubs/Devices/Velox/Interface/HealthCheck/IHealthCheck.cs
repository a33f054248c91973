// Stand-in for the Velox analytics library: not the real product.
using System;

namespace Maps.Analytics.Velox.Interface.HealthCheck
{
    public enum HealthStatus
    {
        Unknown,
        Healthy,
        Faulty
    }

    public interface IHealthCheck
    {
        HealthStatus Status { get; }

        string Hint { get; }

        event EventHandler StatusChanged;

        event EventHandler HintChanged;
    }
}
