// Stand-in for the maker's NanoMineral basic types (tile set entity): not the real product.
using System;
using System.Runtime.Serialization;

namespace Fei.Applications.NanoMineral.BasicTypes.Models
{
    /// <summary>A tile set row of the measurement database: mining tags, system settings and stitch data.</summary>
    [DataContract]
    public class TileSet
    {
        [DataMember] public Guid Id { get; set; }
        [DataMember] public string Description { get; set; }
        [DataMember] public string Survey { get; set; }
        [DataMember] public string Sample { get; set; }
        [DataMember] public string SizeFraction { get; set; }
        [DataMember] public double? SizeFractionWeight { get; set; }
        [DataMember] public string Replicate { get; set; }
        [DataMember] public string MineralogyProject { get; set; }
        [DataMember] public double SampleWeight { get; set; }
        [DataMember] public string SurveyDescription { get; set; }
        [DataMember] public string SampleDescription { get; set; }
        [DataMember] public bool SkipEdgeParticles { get; set; }
        [DataMember] public string SemType { get; set; }
        [DataMember] public string XRayDetectorModel { get; set; }
        [DataMember] public double BeamVoltageKeV { get; set; }
        [DataMember] public double BsePixelSpacingMicrons { get; set; }
        [DataMember] public double? MnFWHMKeV { get; set; }
        [DataMember] public double? EdsPixelSpacingMicrons { get; set; }
        [DataMember] public int? BackgroundBseThreshold { get; set; }
        [DataMember] public double? BseDwellTimeMicroseconds { get; set; }
        [DataMember] public double? EdsDwellTimeMilliseconds { get; set; }
        [DataMember] public double OverlayWidthMicrons { get; set; }
        [DataMember] public double OverlayHeightMicrons { get; set; }
        [DataMember] public int OverlayDeviceHorizontalResolution { get; set; }
        [DataMember] public double PhysicalWidthMicrons { get; set; }
        [DataMember] public double PhysicalHeightMicrons { get; set; }
        [DataMember] public StitchInformation StitchInformation { get; set; }

        /// <summary>Sets the system and acquisition values in one go.</summary>
        public void Update(SystemConfiguration systemConfiguration, double bsePixelSpacingMicrons, double mnFwhmKeV,
            double edsPixelSpacingMicrons, int backgroundBseThreshold, double bseDwellTimeMicroseconds,
            double edsDwellTimeMilliseconds, double overlayWidthMicrons, double overlayHeightMicrons,
            int overlayDeviceHorizontalResolution, double physicalWidthMicrons, double physicalHeightMicrons)
        {
            SemType = systemConfiguration.SemType;
            XRayDetectorModel = systemConfiguration.XRayDetectorModel;
            BeamVoltageKeV = systemConfiguration.BeamVoltageKeV;
            BsePixelSpacingMicrons = bsePixelSpacingMicrons;
            MnFWHMKeV = mnFwhmKeV;
            EdsPixelSpacingMicrons = edsPixelSpacingMicrons;
            BackgroundBseThreshold = backgroundBseThreshold;
            BseDwellTimeMicroseconds = bseDwellTimeMicroseconds;
            EdsDwellTimeMilliseconds = edsDwellTimeMilliseconds;
            OverlayWidthMicrons = overlayWidthMicrons;
            OverlayHeightMicrons = overlayHeightMicrons;
            OverlayDeviceHorizontalResolution = overlayDeviceHorizontalResolution;
            PhysicalWidthMicrons = physicalWidthMicrons;
            PhysicalHeightMicrons = physicalHeightMicrons;
        }
    }
}
