// Stand-in shared by the device stand-ins (FDI devices, Velox): not the real product.
using System;
using Fdi.Interface.HealthCheck;
using VeloxHealth = Maps.Analytics.Velox.Interface.HealthCheck;

namespace Maps.Stubs.Devices
{
    /// <summary>A device's health, in the FDI and in the Velox terms (busy or idle is healthy).</summary>
    public class StandInHealthCheck : IHealthCheck, VeloxHealth.IHealthCheck
    {
        public event EventHandler StatusChanged;

        public event EventHandler HintChanged;

        public HealthStatus Status { get; private set; } = HealthStatus.Inactive;

        VeloxHealth.HealthStatus VeloxHealth.IHealthCheck.Status =>
            Status == HealthStatus.Error ? VeloxHealth.HealthStatus.Faulty : VeloxHealth.HealthStatus.Healthy;

        public string Hint { get; private set; } = string.Empty;

        public void Report(HealthStatus status, string hint)
        {
            if (hint != Hint)
            {
                Hint = hint;
                HintChanged?.Invoke(this, EventArgs.Empty);
            }

            if (status != Status)
            {
                Status = status;
                StatusChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
