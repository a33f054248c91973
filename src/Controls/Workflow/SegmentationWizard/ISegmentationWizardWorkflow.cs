/*
 * Extends IWorkflow with what a segmentation wizard needs: the sample segmentor, the particle
 * splitting and grain segmentation settings, the wizard mode, the tile layer it works on and the
 * image handler.
 */
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Workflow;

namespace Maps.Analytics.Plugin.Controls.Workflow.SegmentationWizard
{
    public interface ISegmentationWizardWorkflow : IWorkflow
    {
        ImageProcessing.SampleSegmentation.ISampleSegmentor SampleSegmentor { get; }

        ImageProcessing.SampleSegmentation.ParticleSplitterSettings ParticleSplitSettings { get; }

        ImageProcessing.SampleSegmentation.GrainSegmentationSettings GrainSegmentationSettings { get; }

        Common.SegmentationWizardMode Mode { get; }

        ITileLayer AssociatedTileLayer { get; }

        Common.ISegmentationWizardImageHandler ImageHandler { get; }
    }
}
