/*
 * Returns the validator to use for a given mining tag kind.
 */
namespace Maps.Analytics.Plugin.Common.MiningTags.Validation
{
    public interface IMiningTagValidationFactory
    {
        IMiningTagValidation CreateValidation(MiningTag tagType);
    }
}
