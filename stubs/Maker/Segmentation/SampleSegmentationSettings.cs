// Stand-in for the maker's image segmentation (settings of a sample segmentation): not the real product.
using System.Runtime.Serialization;

namespace ImageProcessing.SampleSegmentation
{
    /// <summary>The particle splitting and grain segmentation settings saved under one name.</summary>
    [DataContract(Namespace = "urn:sample-segmentation")]
    public class SampleSegmentationSettings
    {
        [DataMember] public ParticleSplitterSettings ParticleSplitterSettings { get; set; }
        [DataMember] public GrainSegmentationSettings GrainSegmentationSettings { get; set; }
    }
}
