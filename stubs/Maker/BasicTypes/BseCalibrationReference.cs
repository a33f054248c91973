// Stand-in for the maker's NanoMineral basic types (BSE calibration reference material): not the real product.
using System.Runtime.Serialization;
using Fei.Applications.NanoMineral.BasicTypes.Models.BseCalibration;

namespace Fei.Applications.NanoMineral.BasicTypes.Models
{
    /// <summary>A reference material of the reference database with its calibrated BSE value.</summary>
    [DataContract]
    public class BseCalibrationReference
    {
        public BseCalibrationReference(string name, string chemicalFormula, double calibratedBsePercent)
        {
            Name = name;
            ChemicalFormula = chemicalFormula;
            CalibratedBsePercent = calibratedBsePercent;
        }

        [DataMember] public string Name { get; set; }
        [DataMember] public string ChemicalFormula { get; set; }
        [DataMember] public double CalibratedBsePercent { get; set; }

        /// <summary>The calibrated BSE value in the other scales.</summary>
        public BseValue Value => BseValue.FromPercent(CalibratedBsePercent);
    }
}
