// Stand-in for the microscope managers (host microscope API, TEM manager): not the real product.
using System;
using System.Collections.Generic;
using System.IO;
using Fei.Applications.Perseus.Base.Types;
using Fei.Applications.Perseus.Plugin.TEM.Manager;
using Maps.Common.Extensions;
using Maps.Plugins.Interfaces;
using OpenCvSharp;

namespace Maps.Stubs.Devices
{
    /// <summary>
    /// A connected microscope without hardware: the stage goes where MoveTo says, and images show a
    /// grey background with bright particles placed by the stage position (so moving changes them).
    /// Images are written to the folder given (the temp folder by default).
    /// </summary>
    public class StandInMicroscope : ITemMicroscopeManager
    {
        private readonly string imageFolder;

        public StandInMicroscope(Guid pluginGuid, string imageFolder = null)
        {
            PluginGuid = pluginGuid;
            this.imageFolder = imageFolder ?? Path.GetTempPath();
        }

        public event EventHandler IsStageMovingChanged;

        public Guid PluginGuid { get; }

        /// <summary>
        /// Always true in this stub, whereas a real manager reports whether the microscope is
        /// actually connected.
        /// </summary>
        public bool IsConnected => true;

        public Position CurrentStagePosition { get; private set; } = new Position(0.0, 0.0, 0.0, 0.0);

        public bool IsStageMoving { get; private set; }

        public Length Hfw { get; set; } = Length.FromMicrometers(100);

        public ScanResolution Resolution { get; set; } = new ScanResolution(1024, 884);

        /// <summary>The tile layer last applied.</summary>
        public ITileLayer AppliedTileLayer { get; private set; }

        public IEnumerable<ScanResolution> GetAvailableResolutions() =>
            new[] { new ScanResolution(512, 512), new ScanResolution(1024, 1024), new ScanResolution(2048, 2048), new ScanResolution(4096, 4096) };

        /// <summary>Moves to the position; an axis the position leaves out keeps its value.</summary>
        public void MoveTo(object sender, Position position)
        {
            // The stage jumps at once: IsStageMoving is true only inside this call, and
            // IsStageMovingChanged fires twice in a row, whereas a real stage stays moving while
            // it travels.
            SetStageMoving(true);
            var current = CurrentStagePosition;
            CurrentStagePosition = new Position(position.X ?? current.X, position.Y ?? current.Y, position.Z ?? current.Z, position.R ?? current.R, position.T ?? current.T, position.B ?? current.B);
            SetStageMoving(false);
        }

        public string GrabSnapshot()
        {
            var path = Path.Combine(imageFolder, $"snapshot-{Guid.NewGuid():N}.tif");
            using (var image = Render(Resolution.Width, Resolution.Height, MatType.CV_16UC1, 65535))
            {
                Cv2.ImWrite(path, image);
            }

            return path;
        }

        /// <summary>
        /// originRatio, tileSize and dwell are ignored here. The image is drawn at the areaToScan
        /// size from the stage position alone, rather than from the part of the view that
        /// originRatio places.
        /// </summary>
        public string GrabReducedAreaImage(object sender, System.Windows.Point originRatio, System.Drawing.Size areaToScan, System.Drawing.Size tileSize, TimeSpan dwell)
        {
            var path = Path.Combine(imageFolder, $"reduced-area-{Guid.NewGuid():N}.bmp");
            using (var image = Render(areaToScan.Width, areaToScan.Height, MatType.CV_8UC1, 255))
            {
                Cv2.ImWrite(path, image);
            }

            return path;
        }

        public void ApplyTileSetDefinition(object sender, ITileLayer tileLayer)
        {
            AppliedTileLayer = tileLayer;
            MoveTo(sender, tileLayer.Origin.ToBaseType());
            Hfw = tileLayer.TileHfw.ToBaseType();
            tileLayer.GetScanResolution(out var width, out var height);
            Resolution = new ScanResolution((int)width, (int)height);
        }

        private Mat Render(int width, int height, MatType type, double white)
        {
            var image = new Mat(height, width, type, new Scalar(white * 0.15));
            var x = CurrentStagePosition.X?.Meters ?? 0;
            var y = CurrentStagePosition.Y?.Meters ?? 0;
            var random = new Random((int)(x * 1e7) ^ ((int)(y * 1e7) << 8));
            var radius = Math.Max(2, Math.Min(width, height) / 20);
            for (var i = 0; i < 12; i++)
            {
                var center = new OpenCvSharp.Point(random.Next(width), random.Next(height));
                Cv2.Circle(image, center, radius, new Scalar(white * (0.5 + (random.NextDouble() * 0.4))), -1);
            }

            return image;
        }

        private void SetStageMoving(bool moving)
        {
            IsStageMoving = moving;
            IsStageMovingChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
