using System.Globalization;

namespace Maps.Analytics.Plugin.Common.MiningTags.Validation
{
    public class SampleWeightTagValidation : IMiningTagValidation
    {
        /// <summary>
        /// Rejects null with a message. Doubles pass through as they are, and any other input is
        /// parsed as text. Zero and negatives fail.
        /// </summary>
        public bool Validate(object input, out string validationError)
        {
            if (input == null)
            {
                validationError = "Sample weight must be numerical and > 0";
                return false;
            }

            var convertedValue = -1d;
            if (input is double d)
            {
                convertedValue = d;
            }
            else
            {
                // Non-string input becomes null here and fails TryParse, so it gets the
                // "numerical" message.
                var stringInput = input as string;
                // Parsed with the invariant culture the tag shows and stores the weight in; a comma
                // is not a number character there, so "1,5" fails instead of becoming 15.
                var Success = double.TryParse(stringInput, NumberStyles.Float, CultureInfo.InvariantCulture, out double result);
                if (!Success)
                {
                    validationError = "Sample weight must be a numerical value";
                    return false;
                }

                convertedValue = result;
            }

            if (convertedValue <= 0.0)
            {
                validationError = "Sample weight must be > 0";
                return false;
            }

            validationError = "";
            return true;
        }
    }
}
