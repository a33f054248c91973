// Stand-in for the maker's NanoMineral basic types (BSE calibration measurement row): not the real product.
using System;
using System.Runtime.Serialization;

namespace Fei.Applications.NanoMineral.BasicTypes.Models
{
    /// <summary>One measured standard of a BSE calibration: measured and calibrated 8-bit values.</summary>
    [DataContract]
    public class BseCalibrationEntry
    {
        [DataMember] public byte MeasuredBse { get; private set; }
        [DataMember] public byte CalibratedBse { get; private set; }
        [DataMember] public string ReferenceName { get; private set; }
        [DataMember] public string ChemicalFormula { get; private set; }
        [DataMember] public DateTime CalibrationDate { get; private set; }

        public static BseCalibrationEntry Create(byte measuredBse, byte calibratedBse, BseCalibrationReference reference, DateTime calibrationDate)
        {
            return new BseCalibrationEntry
            {
                MeasuredBse = measuredBse,
                CalibratedBse = calibratedBse,
                ReferenceName = reference.Name,
                ChemicalFormula = reference.ChemicalFormula,
                CalibrationDate = calibrationDate
            };
        }
    }
}
