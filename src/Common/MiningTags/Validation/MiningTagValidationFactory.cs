/*
 * Picks a validator for each MiningTag value and returns a new instance on each call. Project
 * name, sample weight and size fraction weight percentage get their own rules. The six text tags
 * all get BasicTypeValidation<string>.
 */
using System;
using Maps.Analytics.Plugin.Common.MiningTags.Validation;

namespace Maps.Analytics.Plugin.Common.MiningTags.Validation
{
    public class MiningTagValidationFactory : IMiningTagValidationFactory
    {
        public IMiningTagValidation CreateValidation(MiningTag tagType)
        {
            switch (tagType)
            {
                case MiningTag.MineralogyProjectName:
                    return new MineralogyProjectTagValidation();
                case MiningTag.Survey:
                    return new BasicTypeValidation<string>();
                case MiningTag.Sample:
                    return new BasicTypeValidation<string>();
                case MiningTag.SampleWeight:
                    return new SampleWeightTagValidation();
                case MiningTag.SizeFraction:
                    return new BasicTypeValidation<string>();
                case MiningTag.SizeFractionWeightPercentage:
                    return new SizeFractionWeightPercentageTagValidation();
                case MiningTag.Replicate:
                    return new BasicTypeValidation<string>();
                case MiningTag.SurveyDescription:
                    return new BasicTypeValidation<string>();
                case MiningTag.SampleDescription:
                    return new BasicTypeValidation<string>();
                // Reached for a MiningTag value without a case, such as a member newly added to
                // the enum. All nine current members are covered here, as they are in
                // MeasurementSetupCsv.GetMiningTagValue.
                default:
                    throw new NotImplementedException($"Missing validation implementation for mining tag {tagType}");
            }
        }
    }
}
