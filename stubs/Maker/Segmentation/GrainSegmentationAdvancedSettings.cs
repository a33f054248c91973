// Stand-in for the maker's image segmentation (advanced grain segmentation settings): not the real product.
using System.Runtime.Serialization;

namespace ImageProcessing.SampleSegmentation
{
    /// <summary>How grains are clustered: k-means over the grey levels of a particle, one cluster per
    /// KmeansAverageMicronsPerCluster² of particle area.</summary>
    [DataContract(Namespace = "urn:sample-segmentation")]
    public class GrainSegmentationAdvancedSettings
    {
        [DataMember] public double ImageIntensityScalePerAtomicNumberPerMicron { get; set; } = 1d;
        [DataMember] public bool ApplyMedianBlurToImageBeforeSegmentation { get; set; } = true;
        [DataMember] public NonLocalMeansParameters NonLocalMeansParameters { get; set; } = new NonLocalMeansParameters();
        [DataMember] public double KmeansAverageMicronsPerCluster { get; set; } = 10d;
        [DataMember] public double MinimumGrainAreaUm2ForPixelOutlierRejection { get; set; } = 4d;
        [DataMember] public double StandardDeviationsToReject { get; set; } = 3d;
        [DataMember] public double FallBackGridModePixelSizeInMicrons { get; set; } = 5d;
        [DataMember] public int KmeansIterationAttempts { get; set; } = 5;
        [DataMember] public bool UsePixelCoordinates { get; set; }
    }
}
