/*
 * Validates a size fraction weight percentage: null passes, and a Percentage or double must lie
 * from 0 to 100 inclusive, so 100.0 passes and 100.5 fails.
 */
using Fei.Types;

namespace Maps.Analytics.Plugin.Common.MiningTags.Validation
{
    public class SizeFractionWeightPercentageTagValidation : IMiningTagValidation
    {
        public bool Validate(object input, out string validationError)
        {
            validationError = "";
            // This compares references, so only the Percentage.Zero instance itself returns early.
            if (input == null || input == (object)Percentage.Zero)
            {
                return true;
            }

            // Starting at -1 makes any input that is neither Percentage nor double, such as the
            // string "50", fail the range check.
            var convertedValue = -1d;
            var inputPercentage = input as Percentage;

            if (inputPercentage == null)
            {
                if (input is double d)
                {
                    convertedValue = d;
                }
            }
            else
            {
                convertedValue = inputPercentage.RawValue;
            }

            if (convertedValue < min || convertedValue > max)
            {
                validationError = $"Percentage Value must be between {min}% and {max}%";
                return false;
            }

            return true;
        }

        private int min = 0;
        private int max = 100;
    }
}
