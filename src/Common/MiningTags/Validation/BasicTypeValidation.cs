/*
 * Accepts null or any value whose runtime type is T and leaves the error empty; any other value
 * fails with a message naming T.
 */
namespace Maps.Analytics.Plugin.Common.MiningTags.Validation
{
    public class BasicTypeValidation<T> : IMiningTagValidation
    {
        public bool Validate(object input, out string validationError)
        {
            validationError = "";
            if (input is null || input is T)
            {
                return true;
            }

            validationError = $"Tag value must be of type {typeof(T)}";
            return false;
        }
    }
}
