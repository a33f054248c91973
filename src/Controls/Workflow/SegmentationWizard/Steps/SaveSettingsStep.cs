/*
 * The final wizard step. It bundles the workflow's particle split and grain segmentation settings
 * into one SampleSegmentationSettings and stores it under a name through the settings file handler
 * service. It also exposes the image handler's images for a summary view and forwards image
 * changes as RefreshUI.
 */
using System;
using System.Windows.Media.Imaging;
using Maps.Analytics.Plugin.Services.SegmentationSettingsFileHandlerService;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services.AnalyticsService;
using Maps.Plugins.Services.AnalyticsService;
using ImageProcessing.SampleSegmentation;

namespace Maps.Analytics.Plugin.Controls.Workflow.SegmentationWizard.Steps
{
    public class SaveSettingsStep : SegmentationWizardStepBase
    {
        private readonly ISegmentationSettingsFileHandlerService segmentationSettingsFileHandlerService;
        public override bool SkipStep => workflow.Mode == Common.SegmentationWizardMode.BseThresholdOnly;

        public BitmapImage BseImage => workflow.ImageHandler.BseImage;

        public WriteableBitmap ThresholdMaskImage => workflow.ImageHandler.ThresholdMaskImage;
        public BitmapImage ParticlesImage => workflow.ImageHandler.ParticlesImage;
        public BitmapImage GrainsImage => workflow.ImageHandler.GrainsImage;

        public bool ShowGrainImage => workflow.Mode == Common.SegmentationWizardMode.Centroid;
        public event Action RefreshUI;

        public SaveSettingsStep(ISegmentationWizardWorkflow workflow,
                                ISegmentationSettingsFileHandlerService segmentationSettingsFileHandlerService)
                                : base("Save Settings", workflow)
        {
            this.segmentationSettingsFileHandlerService = segmentationSettingsFileHandlerService;

            workflow.ImageHandler.ImagesUpdated += () =>
            {
                RefreshUI?.Invoke();
            };
        }

        public void SaveSettings(string settingsName)
        {
            // This combines the settings edited in the particle and grain steps into one object
            // for saving.
            var settingsToSave = new SampleSegmentationSettings
            {
                ParticleSplitterSettings = workflow.ParticleSplitSettings,
                GrainSegmentationSettings = workflow.GrainSegmentationSettings
            };

            // Only after a successful save is the step marked complete, the name recorded on the
            // associated tile layer's analytics dataset and the wizard advanced. A failed save
            // changes none of these.
            if (segmentationSettingsFileHandlerService.SaveSettings(settingsName, settingsToSave))
            {
                IsCompleted = true;

                var analyticsDataset = workflow.AssociatedTileLayer.GetAnalyticsDataset();
                analyticsDataset.SegmentationSettingsName = settingsName;

                workflow.MoveNext();
            }
        }

        public override void Initialize()
        {
            // The step starts incomplete on each entry, so a name must be saved again before the
            // step counts as done.
            IsCompleted = false;
            base.Initialize();
        }
    }
}
