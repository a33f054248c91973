// Stand-in for the maker's image segmentation (splitting of touching particles): not the real product.
using System.Runtime.Serialization;

namespace ImageProcessing.SampleSegmentation
{
    /// <summary>A particle is split where eroding it EDeaggAmount pixels (EStepSize more on each of LoopIterations
    /// passes) leaves separate cores of at least FDeaggThresh pixels and TDeaggPercent % of the largest core.
    /// TStepSize and FStepSize are kept for the settings file only.</summary>
    [DataContract(Namespace = "urn:sample-segmentation")]
    public class MlaSplitSettings
    {
        [DataMember] public int EDeaggAmount { get; set; } = 2;
        [DataMember] public int TDeaggPercent { get; set; } = 10;
        [DataMember] public int FDeaggThresh { get; set; } = 4;
        [DataMember] public int EStepSize { get; set; } = 1;
        [DataMember] public int TStepSize { get; set; } = 5;
        [DataMember] public int FStepSize { get; set; } = 1;
        [DataMember] public int LoopIterations { get; set; } = 1;
    }
}
