// Stand-in for the maker's NanoMineral basic types (SEM and detector configuration): not the real product.
using System.Runtime.Serialization;

namespace Fei.Applications.NanoMineral.BasicTypes.Models
{
    /// <summary>The SEM type, X-ray detector model and beam voltage a tile set was acquired with.</summary>
    [DataContract]
    public class SystemConfiguration : ISemConfiguration
    {
        public SystemConfiguration(string semType, string xRayDetectorModel, double beamVoltageKeV)
        {
            SemType = semType;
            XRayDetectorModel = xRayDetectorModel;
            BeamVoltageKeV = beamVoltageKeV;
        }

        [DataMember] public string SemType { get; private set; }
        [DataMember] public string XRayDetectorModel { get; private set; }
        [DataMember] public double BeamVoltageKeV { get; private set; }

        public override bool Equals(object obj) =>
            obj is SystemConfiguration other && SemType == other.SemType && XRayDetectorModel == other.XRayDetectorModel
            && BeamVoltageKeV.Equals(other.BeamVoltageKeV);

        public override int GetHashCode() => (SemType, XRayDetectorModel, BeamVoltageKeV).GetHashCode();

        public override string ToString() => $"{SemType} / {XRayDetectorModel} / {BeamVoltageKeV} keV";
    }
}
