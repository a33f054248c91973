/*
 * A wizard step that exposes the workflow's MLA particle split settings for editing and renders a
 * particle overlay from them. Strength feeds one 0–100 value through the injected calculator into
 * those settings. SplitParticles runs the workflow's segmentor on the handler's 8-bit BSE file and
 * returns the drawn bitmap to the image handler. Completion tracks whether a particle image
 * exists.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Media.Imaging;
using Maps.Analytics.Plugin.Common;
using Maps.Analytics.Plugin.Controls.Workflow.SegmentationWizard.Common;
using Perseus.ImageProcessing.ParticleProcessing.Drawing;

namespace Maps.Analytics.Plugin.Controls.Workflow.SegmentationWizard.Steps
{
    public class ParticleSplitStep : SegmentationWizardStepBase
    {
        private readonly ISegmentationPropertyCalculator segmentationPropertyCalculator;
        private int strength;

        /// <summary>
        /// Each property writes straight into the workflow's shared MlaSplitSettings. With
        /// ParticleSplitStrengthCalculator injected, a change of Strength overwrites all of them
        /// except Iterations.
        /// </summary>
        public int EDeagg
        {
            get => workflow.ParticleSplitSettings.MlaSplitSettings.EDeaggAmount;
            set
            {
                if (workflow != null)
                    workflow.ParticleSplitSettings.MlaSplitSettings.EDeaggAmount = value;
            }
        }

        public int TDeagg
        {
            get => workflow.ParticleSplitSettings.MlaSplitSettings.TDeaggPercent;
            set
            {
                if (workflow != null)
                    workflow.ParticleSplitSettings.MlaSplitSettings.TDeaggPercent = value;
            }
        }

        public int FDeagg
        {
            get => workflow.ParticleSplitSettings.MlaSplitSettings.FDeaggThresh;
            set
            {
                if (workflow != null)
                    workflow.ParticleSplitSettings.MlaSplitSettings.FDeaggThresh = value;
            }
        }

        public int EStepSize
        {
            get => workflow.ParticleSplitSettings.MlaSplitSettings.EStepSize;
            set
            {
                if (workflow != null)
                    workflow.ParticleSplitSettings.MlaSplitSettings.EStepSize = value;
            }
        }

        public int TStepSize
        {
            get => workflow.ParticleSplitSettings.MlaSplitSettings.TStepSize;
            set
            {
                if (workflow != null)
                    workflow.ParticleSplitSettings.MlaSplitSettings.TStepSize = value;
            }
        }

        public int FStepSize
        {
            get => workflow.ParticleSplitSettings.MlaSplitSettings.FStepSize;
            set
            {
                if (workflow != null)
                    workflow.ParticleSplitSettings.MlaSplitSettings.FStepSize = value;
            }
        }

        public int Iterations
        {
            get => workflow.ParticleSplitSettings.MlaSplitSettings.LoopIterations;
            set
            {
                if (workflow != null)
                    workflow.ParticleSplitSettings.MlaSplitSettings.LoopIterations = value;
            }
        }

        public int Strength
        {
            get => strength;
            set
            {
                // For example, 50 becomes the fraction 0.5. ParticleSplitStrengthCalculator
                // rejects values outside 0–100 with ArgumentException after strength has already
                // been stored.
                strength = value;
                segmentationPropertyCalculator.UpdatePropertiesValues(value / 100.0);
            }
        }

        public BitmapImage BseImage => workflow.ImageHandler.BseImage;
        public BitmapImage ParticlesImage => workflow.ImageHandler.ParticlesImage;

        /// <summary>
        /// This step is skipped only in threshold-only mode, so grid mode still splits particles.
        /// </summary>
        public override bool SkipStep => workflow.Mode == SegmentationWizardMode.BseThresholdOnly;

        public ParticleSplitStep(ISegmentationWizardWorkflow workflow,
            ISegmentationPropertyCalculator segmentationPropertyCalculator) : base("Particle Segmentation", workflow)
        {
            if (workflow == null)
                throw new ArgumentNullException("Workflow cannot be null when initializing ParticleSplitStep");

            if (segmentationPropertyCalculator == null)
                throw new ArgumentNullException("SegmentationPropertyCalculator cannot be null when initializing ParticleSplitStep");

            // The calculator is stored before Strength is assigned, because the setter calls it.
            // The initial 50 overwrites the workflow's split settings with the values for 0.5.
            this.segmentationPropertyCalculator = segmentationPropertyCalculator;
            Strength = 50;

            // A reset that clears the particle image also marks the step incomplete.
            workflow.ImageHandler.ImagesUpdated += () =>
            {
                IsCompleted = ParticlesImage != null;
            };
        }

        public void SplitParticles(CancellationToken cancellationToken)
        {
            try
            {
                // Busy is cleared in finally, so any validation or segmentation exception still
                // releases the step before it propagates.
                StepIsBusy = true;

                var bseImageFile = workflow.ImageHandler.SourceImageFile;
                var segmentor = workflow.SampleSegmentor;
                var particleSplitterSettings = workflow.ParticleSplitSettings;

                if (bseImageFile == null)
                    throw new ArgumentNullException("Workflow bse image file should not be null when splitting particles");

                if (segmentor == null)
                    throw new ArgumentNullException("Workflow segmentor should not be null when splitting particles");

                if (particleSplitterSettings == null)
                    throw new ArgumentNullException("Workflow bse image file should not be null when splitting particles");

                if (!File.Exists(bseImageFile))
                    throw new ArgumentException("Workflow bse image file should exist when splitting particles");

                // The segmentor reads the BSE file from disk by path, which is why the file's
                // existence is checked above.
                var particles = segmentor.FindParticlesForDrawing(bseImageFile,
                                                                  particleSplitterSettings,
                                                                  cancellationToken);

                // The overlay is drawn at the BSE image size. The bitmap is disposed right after
                // UpdateParticlesImage returns, so the conversion must be done by then.
                using (var particlesBitmap = ParticleDrawer.DrawAllParticlesBseToBitmap(particles,
                                            workflow.ImageHandler.BseImageSize, false, true))
                    workflow.ImageHandler.UpdateParticlesImage(particlesBitmap);

                IsCompleted = true;
            }
            finally
            {
                StepIsBusy = false;
            }
        }

        public override void Initialize()
        {
            // Re-entering the step starts it as incomplete until a later image update or split
            // sets completion again.
            IsCompleted = false;
            base.Initialize();
        }
    }
}
