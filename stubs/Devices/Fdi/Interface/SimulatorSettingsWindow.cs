// Stand-in for the analytics device interface (FDI): not the real product.
using System.Windows;

namespace Fdi.Interface
{
    /// <summary>
    /// The simulator's settings window. It becomes a WPF window where the plug-in takes it as one; no device
    /// member names a WPF type, so the devices load where WPF is missing (Mono).
    /// </summary>
    public class SimulatorSettingsWindow
    {
        public SimulatorSettingsWindow(string title)
        {
            Title = title;
        }

        public string Title { get; }

        public static implicit operator Window(SimulatorSettingsWindow settingsWindow) => new Window { Title = settingsWindow.Title };
    }
}
