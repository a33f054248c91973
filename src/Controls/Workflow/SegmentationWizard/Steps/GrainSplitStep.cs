/*
 * A wizard step that edits the workflow's advanced grain segmentation settings and produces a
 * grain overlay image from them. Its properties read and write those settings directly, while
 * Strength passes a single percentage to the injected calculator. SplitGrains checks the workflow
 * state, runs the workflow's segmentor on the handler's 8-bit BSE file, draws the grains at the
 * BSE image size and gives the bitmap back to the image handler. Completion follows whether a
 * grain image exists, through the handler's ImagesUpdated event.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Media.Imaging;
using Rendario.Applications.NanoMineral.Database.ParticleReading;
using Maps.Analytics.Plugin.Common;
using Maps.Analytics.Plugin.Controls.Workflow.SegmentationWizard.Common;
using Perseus.ImageProcessing.ParticleProcessing.Drawing;

namespace Maps.Analytics.Plugin.Controls.Workflow.SegmentationWizard.Steps
{
    public class GrainSplitStep : SegmentationWizardStepBase
    {
        private readonly ISegmentationPropertyCalculator segmentationPropertyCalculator;
        private int strength;

        public double ImageIntensityScalePerAtomicNumberPerMicron
        {
            get => workflow.GrainSegmentationSettings.AdvancedSettings.ImageIntensityScalePerAtomicNumberPerMicron;
            set
            {
                // Like every property below, this writes straight into the workflow's shared
                // settings object, so later steps and the saved settings see the edit.
                if (workflow != null)
                    workflow.GrainSegmentationSettings.AdvancedSettings.ImageIntensityScalePerAtomicNumberPerMicron = value;
            }
        }

        public bool ApplyMedianBlurToImageBeforeSegmentation
        {
            get => workflow.GrainSegmentationSettings.AdvancedSettings.ApplyMedianBlurToImageBeforeSegmentation;
            set
            {
                if (workflow != null)
                    workflow.GrainSegmentationSettings.AdvancedSettings.ApplyMedianBlurToImageBeforeSegmentation = value;
            }
        }

        public bool NonLocalMeansParametersEnabled
        {
            get => workflow.GrainSegmentationSettings.AdvancedSettings.NonLocalMeansParameters.Enabled;
            set
            {
                if (workflow != null)
                    workflow.GrainSegmentationSettings.AdvancedSettings.NonLocalMeansParameters.Enabled = value;
            }
        }

        public double KmeansAverageMicronsPerCluster
        {
            get => workflow.GrainSegmentationSettings.AdvancedSettings.KmeansAverageMicronsPerCluster;
            set
            {
                if (workflow != null)
                    workflow.GrainSegmentationSettings.AdvancedSettings.KmeansAverageMicronsPerCluster = value;
            }
        }

        public double MinimumGrainAreaUm2ForPixelOutlierRejection
        {
            get => workflow.GrainSegmentationSettings.AdvancedSettings.MinimumGrainAreaUm2ForPixelOutlierRejection;
            set
            {
                if (workflow != null)
                    workflow.GrainSegmentationSettings.AdvancedSettings.MinimumGrainAreaUm2ForPixelOutlierRejection = value;
            }
        }

        public double StandardDeviationsToReject
        {
            get => workflow.GrainSegmentationSettings.AdvancedSettings.StandardDeviationsToReject;
            set
            {
                if (workflow != null)
                    workflow.GrainSegmentationSettings.AdvancedSettings.StandardDeviationsToReject = value;
            }
        }

        /// <summary>
        /// When GrainSplitStrengthCalculator is the injected calculator, it also writes this value,
        /// so changing Strength overwrites a manual edit here, as it does for the k-means and
        /// outlier-rejection values.
        /// </summary>
        public double FallbackGridSizeUm
        {
            get => workflow.GrainSegmentationSettings.AdvancedSettings.FallBackGridModePixelSizeInMicrons;
            set
            {
                if (workflow != null)
                    workflow.GrainSegmentationSettings.AdvancedSettings.FallBackGridModePixelSizeInMicrons = value;
            }
        }

        public int KmeansIterationAttempts
        {
            get => workflow.GrainSegmentationSettings.AdvancedSettings.KmeansIterationAttempts;
            set
            {
                if (workflow != null)
                    workflow.GrainSegmentationSettings.AdvancedSettings.KmeansIterationAttempts = value;
            }
        }

        public bool UsePixelCoordinates
        {
            get => workflow.GrainSegmentationSettings.AdvancedSettings.UsePixelCoordinates;
            set
            {
                if (workflow != null)
                    workflow.GrainSegmentationSettings.AdvancedSettings.UsePixelCoordinates = value;
            }
        }

        public BitmapImage BseImage => workflow.ImageHandler.BseImage;
        public BitmapImage GrainsImage => workflow.ImageHandler.GrainsImage;

        /// <summary>
        /// Grain segmentation is skipped in threshold-only and grid modes, whereas
        /// ParticleSplitStep skips only in threshold-only mode.
        /// </summary>
        public override bool SkipStep => workflow.Mode == SegmentationWizardMode.BseThresholdOnly
                                         || workflow.Mode == SegmentationWizardMode.Grid;

        public int Strength
        {
            get => strength;
            // Strength is a 0–100 percentage passed on as a fraction, so 50 becomes 0.5 and 100
            // becomes 1.0. With GrainSplitStrengthCalculator, values outside 0–100 throw
            // ArgumentException after the field has already been assigned.
            set
            {
                strength = value;
                segmentationPropertyCalculator.UpdatePropertiesValues(value / 100.0);
            }
        }

        public GrainSplitStep(ISegmentationWizardWorkflow workflow,
            ISegmentationPropertyCalculator segmentationPropertyCalculator)
            : base("Grain Segmentation", workflow)
        {
            if (workflow == null)
                throw new ArgumentNullException("Workflow cannot be null when initializing GrainSplitStep");

            if (segmentationPropertyCalculator == null)
                throw new ArgumentNullException("SegmentationPropertyCalculator cannot be null when initializing GrainSplitStep");

            // The calculator must be stored before Strength is set, because the setter calls it.
            // The initial 50 writes midpoint values into the workflow's settings as soon as the
            // step is constructed.
            this.segmentationPropertyCalculator = segmentationPropertyCalculator;
            Strength = 50;

            // Any image change, including a reset that clears the grain image, recomputes
            // completion from whether a grain image exists.
            workflow.ImageHandler.ImagesUpdated += () =>
            {
                IsCompleted = GrainsImage != null;
            };
        }

        public void SplitGrains(CancellationToken cancellationToken)
        {
            try
            {
                // Busy is cleared in finally, so any validation or segmentation exception still
                // releases the step before it propagates to the caller.
                StepIsBusy = true;

                var bseImageFile = workflow.ImageHandler.SourceImageFile;
                var segmentor = workflow.SampleSegmentor;
                var particleSplitterSettings = workflow.ParticleSplitSettings;
                var grainSegmentationSettings = workflow.GrainSegmentationSettings;


                if (bseImageFile == null)
                    throw new ArgumentNullException("Workflow bse image file should not be null when splitting grains");

                if (segmentor == null)
                    throw new ArgumentNullException("Workflow segmentor should not be null when splitting grains");

                if (particleSplitterSettings == null)
                    throw new ArgumentNullException("Workflow particle split settings should not be null when splitting grains");

                if (grainSegmentationSettings == null)
                    throw new ArgumentNullException("Workflow grain split settings should not be null when splitting grains");

                // The segmentor is given a path rather than the loaded image, so the file must
                // still be on disk.
                if (!File.Exists(bseImageFile))
                    throw new ArgumentException("Workflow bse image file should exist when splitting grains");

                // The per-grain callback does nothing; only the returned grains are drawn.
                var grains = segmentor.FindGrainsForDrawing(bseImageFile,
                                                            particleSplitterSettings,
                                                            grainSegmentationSettings,
                                                            cancellationToken,
                                                            foundGrains => { });

                // The bitmap is disposed as soon as UpdateGrainsImage returns, so that method must
                // have finished converting it by then.
                using (var grainsBitmap = GrainDrawer.DrawGrains(grains, workflow.ImageHandler.BseImageSize, false))
                    workflow.ImageHandler.UpdateGrainsImage(grainsBitmap);

                IsCompleted = true;
            }
            finally
            {
                StepIsBusy = false;
            }
        }

        public override void Initialize()
        {
            // Re-entering the step starts it as incomplete; a later image update or split can set
            // completion again.
            IsCompleted = false;
            base.Initialize();
        }
    }
}
