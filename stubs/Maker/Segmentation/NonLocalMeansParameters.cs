// Stand-in for the maker's image segmentation (denoising switch): not the real product.
using System.Runtime.Serialization;

namespace ImageProcessing.SampleSegmentation
{
    [DataContract(Namespace = "urn:sample-segmentation")]
    public class NonLocalMeansParameters
    {
        [DataMember] public bool Enabled { get; set; }
    }
}
