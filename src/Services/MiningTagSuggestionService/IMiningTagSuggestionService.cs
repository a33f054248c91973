using System.Collections.Generic;
using Maps.Analytics.Plugin.Common;

namespace Maps.Analytics.Plugin.Services.MiningTagSuggestionService
{
    /// <summary>
    /// Service used to get and save mining tag suggestions to be used
    /// in edit text boxes as the user types.
    /// </summary>
    public interface IMiningTagSuggestionService
    {
        /// <summary>
        /// An empty filter returns all stored suggestions for the tag.
        /// </summary>
        List<string> GetTagSuggestion(MiningTag tag, string filter = "");

        /// <summary>
        /// Stores a value so that it can be suggested later.
        /// </summary>
        void AddTagSuggestion(MiningTag tag, string suggestion);
    }
}
