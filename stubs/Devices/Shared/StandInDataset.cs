// Stand-in shared by the device stand-ins (FDI devices, Velox): not the real product.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using Fdi.Interface.ApplicationLogger;
using Fdi.Interface.Dataset;
using Fdi.Interface.Dataset.AcquisitionReporter;
using Fdi.Interface.Dataset.Parameters;
using Fdi.Interface.Dataset.Results;
using Fdi.Interface.Exceptions;
using Fdi.Interface.HealthCheck;
using Maps.Analytics.Velox.Interface.AcquisitionReporter;
using Maps.Analytics.Velox.Interface.Dataset;
using Maps.Analytics.Velox.Interface.Dataset.Results;
using OpenCvSharp;
using FdiState = Fdi.Interface.Dataset.AcquisitionReporter.AcquisitionState;

namespace Maps.Stubs.Devices
{
    /// <summary>
    /// A dataset kept in memory whose files go to its folder. Setup checks the parameters; Acquire
    /// writes one small 8-bit grey TIFF a channel (BSE, then one a selected element) into the folder,
    /// made from the tile's first input image when there is one, and appends a line to the
    /// dataset's acquisition log (its extra file).
    /// </summary>
    public class StandInDataset : IDataset, IVeloxDataset
    {
        private const int ImageSize = 64;
        private static readonly Color[] ElementColors = { Color.Red, Color.Lime, Color.Blue, Color.Yellow, Color.Cyan, Color.Magenta, Color.Orange };
        private readonly StandInParameters parameters;
        private readonly StandInHealthCheck health;
        private readonly IApplicationLogger logger;
        private readonly string originator;
        private SetupState state = SetupState.NotSetup;
        private volatile bool stopRequested;

        public StandInDataset(Guid id, string folder, bool hasParameters, StandInHealthCheck health, IApplicationLogger logger, string originator)
        {
            Id = id;
            Folder = folder;
            parameters = new StandInParameters(hasParameters);
            this.health = health;
            this.logger = logger;
            this.originator = originator;
            parameters.ValidityChanged += (s, e) => CanAcquireChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler SetupHintChanged;

        public event EventHandler CanAcquireChanged;

        public event EventHandler CanAcquireHintChanged;

        public Guid Id { get; }

        public string Folder { get; }

        /// <summary>Setup reports this resolution (8:7).</summary>
        public int ResolutionWidth { get; set; } = 512;

        public int ResolutionHeight { get; set; } = 442;

        public bool IsBatchAcquiring { get; private set; }

        public IDataSetParameters Parameters => parameters;

        public StandInResults Results { get; } = new StandInResults();

        IResults IDataset.Results => Results;

        IVeloxResults IVeloxDataset.Results => Results;

        public StandInAcquisitionReporter AcquisitionReporter { get; } = new StandInAcquisitionReporter();

        IAcquisitionReporter IDataset.AcquisitionReporter => AcquisitionReporter;

        IVeloxAcquisitionReporter IVeloxDataset.AcquisitionReporter => AcquisitionReporter;

        public SetupState State => state;

        VeloxSetupState IVeloxDataset.State =>
            state == SetupState.Setup ? VeloxSetupState.Setup : state == SetupState.PartlySetup ? VeloxSetupState.Failed : VeloxSetupState.NotSetup;

        public bool CanSetup => AcquisitionReporter.AcquisitionState != FdiState.Acquiring;

        public string SetupHint => state == SetupState.Setup ? string.Empty : "Set up the dataset: " + (parameters.FirstInvalidHint ?? "not set up yet.");

        public bool CanAcquire => CanAcquireHint.Length == 0;

        public string CanAcquireHint =>
            state != SetupState.Setup ? "The dataset is not set up." : parameters.FirstInvalidHint ?? string.Empty;

        /// <summary>Set up when every available parameter is valid, else partly set up.</summary>
        public StandInSetupResult Setup()
        {
            // No device work happens: the state comes only from parameter validity. EstimatedTime
            // is dwell time times pixels, so 1e-5 s at 512 × 442 gives about 2.26 s.
            SetState(parameters.FirstInvalidHint == null ? SetupState.Setup : SetupState.PartlySetup);
            var pixels = ResolutionWidth * ResolutionHeight;
            AcquisitionReporter.EstimatedTime = TimeSpan.FromSeconds(parameters.DwellTime.Value * pixels);
            logger?.LogInfo($"Dataset {Id} set up: {state}", originator);
            return new StandInSetupResult(ResolutionWidth, ResolutionHeight);
        }

        ISetupResult IDataset.Setup() => Setup();

        public void Reset() => SetState(SetupState.NotSetup);

        public IList<Guid> Acquire(IAcquisitionParameters tile)
        {
            if (!CanAcquire)
            {
                throw new FdiAcquisitionException($"Dataset {Id} cannot acquire: {CanAcquireHint}", "Set up the dataset in the analytics tab.");
            }

            var watch = Stopwatch.StartNew();
            var ids = new List<Guid>();
            stopRequested = false;
            health.Report(HealthStatus.Active, $"Acquiring tile ({tile.X}, {tile.Y}, {tile.Z})");
            AcquisitionReporter.Report(FdiState.Acquiring, health.Hint);
            try
            {
                Directory.CreateDirectory(Folder);
                var channels = new List<string> { "BSE" };
                if (parameters.Elements.IsAvailable)
                {
                    channels.AddRange(parameters.Elements.GetElements());
                }

                using (var source = LoadSource(tile))
                {
                    // Stop is honoured only between channels, so the channel image being written
                    // is always finished first.
                    for (var i = 0; i < channels.Count && !stopRequested; i++)
                    {
                        ids.Add(WriteChannel(tile, source, channels[i], i, channels.Count));
                    }
                }

                var log = Path.Combine(Folder, "acquisition-log.csv");
                File.AppendAllText(log, $"{tile.X},{tile.Y},{tile.Z},{string.Join(";", channels)}{Environment.NewLine}");
                Results.AddExtraFile("Acquisition log", log);
                if (!stopRequested)
                {
                    OnTileAcquired(tile);
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is OpenCVException)
            {
                AcquisitionReporter.Report(FdiState.Error, ex.Message);
                throw new FdiAcquisitionException("Writing the tile images failed: " + ex.Message, "Check that the workspace folder is writable.", ex);
            }
            finally
            {
                health.Report(HealthStatus.Inactive, "Connected");
            }

            var done = stopRequested ? FdiState.Cancelled : FdiState.Idle;
            AcquisitionReporter.Report(done, done.ToString());
            logger?.LogPerformance($"Acquired tile ({tile.X}, {tile.Y}, {tile.Z}) on dataset {Id}", watch.Elapsed, originator);
            return ids;
        }

        public void Stop()
        {
            if (AcquisitionReporter.AcquisitionState == FdiState.Acquiring)
            {
                stopRequested = true;
                AcquisitionReporter.Report(FdiState.Stopping, "Stopping");
            }
        }

        /// <summary>Called once a tile's images are written, unless the acquisition was stopped; an IOException fails the acquisition.</summary>
        protected virtual void OnTileAcquired(IAcquisitionParameters tile)
        {
        }

        public void StartBatchAcquisition() => IsBatchAcquiring = true;

        public void StopBatchAcquisition() => IsBatchAcquiring = false;

        private static Mat LoadSource(IAcquisitionParameters tile)
        {
            // Instead of measuring, the stub uses the first input file that exists. With none, or
            // with an unreadable one, it uses a flat grey 64 × 64 image of value 128.
            var input = tile.InputImageFiles?.FirstOrDefault(File.Exists);
            var image = input == null ? new Mat() : Cv2.ImRead(input, ImreadModes.Grayscale);
            if (image.Empty())
            {
                image.Dispose();
                return new Mat(ImageSize, ImageSize, MatType.CV_8UC1, new Scalar(128));
            }

            var small = image.Resize(new OpenCvSharp.Size(ImageSize, ImageSize));
            image.Dispose();
            return small;
        }

        private Guid WriteChannel(IAcquisitionParameters tile, Mat source, string channel, int index, int count)
        {
            var color = index == 0 ? Color.Gray : ElementColors[(index - 1) % ElementColors.Length];
            var channelId = Results.GetOrAddChannel(channel, color, index == 0 ? "BSE" : "Elements");
            var path = Path.Combine(Folder, $"{channel}_{tile.X}_{tile.Y}_{tile.Z}.tif");
            using (var image = new Mat())
            {
                // Channel data is not measured: each channel is the source image dimmed by (count
                // - index) / count. With BSE and two elements the scales are 1, 2/3 and 1/3.
                source.ConvertTo(image, MatType.CV_8UC1, (count - index) / (double)count);
                Cv2.ImWrite(path, image);
            }

            var metadata = new Dictionary<string, object> { { "Channel", channel }, { "X", tile.X }, { "Y", tile.Y }, { "Z", tile.Z }, { "Device", originator } };
            var result = new StandInImageResult(path, channelId, tile, metadata);
            Results.Add(result);
            return result.Id;
        }

        private void SetState(SetupState newState)
        {
            if (state != newState)
            {
                state = newState;
                SetupHintChanged?.Invoke(this, EventArgs.Empty);
                CanAcquireChanged?.Invoke(this, EventArgs.Empty);
                CanAcquireHintChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
