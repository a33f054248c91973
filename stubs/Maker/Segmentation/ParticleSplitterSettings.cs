// Stand-in for the maker's image segmentation (particle finding and splitting settings): not the real product.
using System.Runtime.Serialization;
using Fei.Applications.NanoMineral.Report.Types;

namespace ImageProcessing.SampleSegmentation
{
    /// <summary>Pixels brighter than BackgroundThreshold (0-255) form particles; particles smaller than the
    /// minimum size are dropped; touching particles are split by the MLA settings.</summary>
    [DataContract(Namespace = "urn:sample-segmentation")]
    public class ParticleSplitterSettings
    {
        public ParticleSplitterSettings()
        {
            BackgroundThreshold = 45;
            BsePixelSizeInMicrons = 1d;
            MinimumParticleSizeInMicrons = 3d;
            MlaSplitSettings = new MlaSplitSettings();
        }

        public ParticleSplitterSettings(short backgroundThreshold, MicronsPerPixel bsePixelSize, LengthMicrons minimumParticleSize)
            : this()
        {
            BackgroundThreshold = backgroundThreshold;
            BsePixelSizeInMicrons = bsePixelSize.Value;
            MinimumParticleSizeInMicrons = minimumParticleSize.Value;
        }

        [DataMember] public short BackgroundThreshold { get; set; }
        [DataMember] public double BsePixelSizeInMicrons { get; set; }
        [DataMember] public double MinimumParticleSizeInMicrons { get; set; }
        [DataMember] public MlaSplitSettings MlaSplitSettings { get; set; }
    }
}
