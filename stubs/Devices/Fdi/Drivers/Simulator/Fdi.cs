// Stand-in for the analytics device drivers (FDI): not the real product.
using Fdi.Interface;
using Fdi.Interface.ApplicationLogger;
using Maps.Stubs.Devices;

namespace Fdi.Simulator.FdiModel.Fdi
{
    /// <summary>The simulator device: like the EDS device, and it offers a settings window.</summary>
    public class Fdi : StandInFdi, ISimulatorSettingsWindowProvider
    {
        public Fdi(IApplicationLogger logger)
            : base(logger, "Simulator", true, true, true)
        {
        }

        public SimulatorSettingsWindow GetSettingsWindow() => new SimulatorSettingsWindow("Simulator settings");
    }
}
