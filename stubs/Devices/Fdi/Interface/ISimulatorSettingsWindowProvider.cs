// Stand-in for the analytics device interface (FDI): not the real product.
using System.Windows;

namespace Fdi.Interface
{
    /// <summary>A device that offers a settings window (the simulator): a WPF window, so it opens on Windows only.</summary>
    public interface ISimulatorSettingsWindowProvider
    {
        Window GetSettingsWindow();
    }
}
