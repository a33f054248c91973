/*
 * Holds one BSE calibration as a data contract: one entry per standard, a save date and a count of
 * standards in use. ImagingSettings has no DataMember attribute, so serialization skips it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Maps.Plugins.Interfaces.Services.AnalyticsService;

namespace Maps.Analytics.Plugin.Common
{
    [DataContractAttribute(IsReference = true)]
    public class BseCalibration
    {
        [DataMember]
        public List<BseCalibrationStandard> Standards { get; set; }

        [DataMember]
        public DateTime SaveDate { get; set; }

        public IAnalyticsConsumerImagingSettings ImagingSettings { get; set; }

        [DataMember]
        public int StandardsUsed { get; set; }

        public BseCalibration()
        {
        }

        /// <summary>
        /// Copies the name and formula of each available standard, starting every entry at
        /// MeasuredBse 0 and ChosenIndex -1. StandardsUsed is set to 3 however many standards are
        /// given, while the parameterless constructor leaves Standards null.
        /// </summary>
        public BseCalibration(List<BseStandard> availableStandards) : this()
        {
            this.Standards = new List<BseCalibrationStandard>();

            foreach (BseStandard availableStandard in availableStandards)
            {
                this.Standards.Add(new BseCalibrationStandard()
                {
                    StandardName = availableStandard.Name,
                    ChemicalFormula = availableStandard.ChemicalFormula,
                    MeasuredBse = 0,
                    ChosenIndex = -1,
                });
            }

            this.StandardsUsed = 3;
        }
    }
}
