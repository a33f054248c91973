// Stand-in for the maker's image segmentation (grain segmentation settings): not the real product.
using System.Runtime.Serialization;

namespace ImageProcessing.SampleSegmentation
{
    /// <summary>Grains are regions of like grey level inside a particle; smaller than the minimum size they are dropped.</summary>
    [DataContract(Namespace = "urn:sample-segmentation")]
    public class GrainSegmentationSettings
    {
        public GrainSegmentationSettings()
        {
            BackgroundThreshold = 45;
            BsePixelSizeInMicrons = 1d;
            MinimumGrainSizeInMicrons = 3d;
            AdvancedSettings = new GrainSegmentationAdvancedSettings();
        }

        [DataMember] public short BackgroundThreshold { get; set; }
        [DataMember] public double BsePixelSizeInMicrons { get; set; }
        [DataMember] public double MinimumGrainSizeInMicrons { get; set; }
        [DataMember] public GrainSegmentationAdvancedSettings AdvancedSettings { get; set; }
    }
}
