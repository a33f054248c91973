// Stand-in for the analytics device interface (FDI): not the real product.
namespace Fdi.Interface
{
    /// <summary>A device that offers a settings window (the simulator).</summary>
    public interface ISimulatorSettingsWindowProvider
    {
        SimulatorSettingsWindow GetSettingsWindow();
    }
}
