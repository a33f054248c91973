// Stand-in for the microscope managers (host microscope API, TEM manager): not the real product.
using System;
using Fei.Applications.Perseus.Base.Types;

namespace Maps.Plugins.Interfaces
{
    /// <summary>A microscope as the host offers it to plug-ins: its stage, its beam and its images.</summary>
    public interface IMicroscopeManager
    {
        Guid PluginGuid { get; }

        bool IsConnected { get; }

        Position CurrentStagePosition { get; }

        bool IsStageMoving { get; }

        event EventHandler IsStageMovingChanged;

        /// <summary>Horizontal field width of the current view.</summary>
        Length Hfw { get; }

        void MoveTo(object sender, Position position);

        /// <summary>Grabs an image of the current view; returns the path of a 16-bit grey TIFF.</summary>
        string GrabSnapshot();

        /// <summary>Scans part of the view (origin as a ratio of the view, size in pixels); returns the path of an 8-bit grey image.</summary>
        string GrabReducedAreaImage(object sender, System.Windows.Point originRatio, System.Drawing.Size areaToScan, System.Drawing.Size tileSize, TimeSpan dwell);

        /// <summary>Sets the microscope up as the tile set defines (position, field width, resolution).</summary>
        void ApplyTileSetDefinition(object sender, ITileLayer tileLayer);
    }
}
