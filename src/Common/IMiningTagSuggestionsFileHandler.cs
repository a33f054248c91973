/*
 * Reads every saved mining tag suggestion and saves the whole list back at once.
 */
using System.Collections.Generic;

namespace Maps.Analytics.Plugin.Common
{
    public interface IMiningTagSuggestionsFileHandler
    {
        List<MiningTagSuggestion> ReadAllSavedMiningTagInputs();

        void SaveAllMiningTags(List<MiningTagSuggestion> suggestions);
    }
}
