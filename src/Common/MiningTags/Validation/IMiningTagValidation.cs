namespace Maps.Analytics.Plugin.Common.MiningTags.Validation
{
    /// <summary>
    /// Validator for values that are used as mining tags. 
    /// </summary>
    public interface IMiningTagValidation
    {
        /// <summary>
        /// Determine Tag is valid.
        /// </summary>
        /// <param name="validationError">Not empty when input is found to be invalid</param>
        bool Validate(object input, out string validationError);
    }
}
