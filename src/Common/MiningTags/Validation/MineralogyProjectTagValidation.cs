/*
 * Validates a mineralogy project name. Input must be a non-null string; an empty string is
 * allowed, and no character may be one the platform forbids in file names.
 */
using System.Linq;

namespace Maps.Analytics.Plugin.Common.MiningTags.Validation
{
    public class MineralogyProjectTagValidation : IMiningTagValidation
    {
        public bool Validate(object input, out string validationError)
        {
            validationError = "";
            var typedInput = input as string;
            if (typedInput == null)
            {
                validationError = "Input must be of type string and not null";
                return false;
            }

            // An empty name is accepted, so the tag may be left blank.
            if (string.IsNullOrEmpty(typedInput))
            {
                return true;
            }

            foreach (var invalidFileNameChar in invalidFileNameChars)
            {
                if (typedInput.Contains(invalidFileNameChar))
                {
                    validationError = "Mineralogy Project Name cannot contain the following characters: \\ / : * ? \" < > |";
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Filled from the platform's invalid file-name list; the first match found ends the check.
        /// </summary>
        private readonly char[] invalidFileNameChars = System.IO.Path.GetInvalidFileNameChars();
    }
}
