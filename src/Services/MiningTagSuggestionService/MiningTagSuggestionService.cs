/*
 * Keeps lists of text suggestions per mining tag in memory. The lists are loaded through the
 * suggestions file handler at construction and written back through it each time the current
 * project is about to be saved. Callers read a tag's suggestions, optionally filtered by a
 * case-insensitive substring, and add new ones. Every access to the dictionary goes through one
 * lock object. On save the dictionary is flattened into tag/value pairs, and values that differ
 * only in letter case are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Maps.Analytics.Plugin.Common;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Services;

namespace Maps.Analytics.Plugin.Services.MiningTagSuggestionService
{
    public class MiningTagSuggestionService : IMiningTagSuggestionService
    {
        /// <summary>
        /// Maps each tag to its suggestions in insertion order. It is replaced only by
        /// InitializeSuggestions; other methods change the lists in place.
        /// </summary>
        private Dictionary<MiningTag, List<string>> miningTagSuggestionLUT;

        /// <summary>
        /// Both services are looked up through AnalyticsServices on every access, so they must be
        /// registered before this class is constructed.
        /// </summary>
        private IApplicationService applicationService { get { return AnalyticsServices.Get<IApplicationService>(); } }
        private IMiningTagSuggestionsFileHandler miningTagSuggestionsFileHandler { get { return AnalyticsServices.Get<IMiningTagSuggestionsFileHandler>(); } }

        private object miningTagSuggestionLUTLock = new object(); 

        /// <summary>
        /// Suggestions are loaded before the save handler is attached, so a save can never flatten
        /// a dictionary that has not been built yet.
        /// </summary>
        public MiningTagSuggestionService()
        {
            InitializeSuggestions();
            applicationService.CurrentProjectWillBeSaved += ApplicationServiceOnCurrentProjectWillBeSaved;
        }

        public List<string> GetTagSuggestion(MiningTag tag, string filter = "")
        {
            List<string> allSuggestions = GetAllSuggestionsForTag(tag);
            
            // A null or empty filter skips filtering and returns the tag's full list as held in
            // the dictionary.
            if (string.IsNullOrEmpty(filter))
            {
                return allSuggestions;
            }

            List<string> filteredSuggestions = new List<string>();

            lock (miningTagSuggestionLUTLock)
            {
                foreach (var suggestion in allSuggestions)
                {
                    // The match ignores case and finds the filter anywhere in the text, so the
                    // filter "CITE" matches "Calcite".
                    if (suggestion.ToLower().Contains(filter.ToLower()))
                    {
                        filteredSuggestions.Add(suggestion);
                    }
                }
            }

            return filteredSuggestions;

        }

        /// <summary>
        /// Null or empty suggestions are ignored. The duplicate check compares exact strings, so
        /// "Quartz" and "quartz" are both kept in memory until the next save collapses them.
        /// </summary>
        public void AddTagSuggestion(MiningTag tag, string suggestion)
        {
            if (string.IsNullOrEmpty(suggestion))
            {
                return;
            }
            
            lock (miningTagSuggestionLUTLock)
            {
                if (!miningTagSuggestionLUT.ContainsKey(tag))
                {
                    miningTagSuggestionLUT[tag] = new List<string>();
                }

                if (!miningTagSuggestionLUT[tag].Contains(suggestion))
                {
                    miningTagSuggestionLUT[tag].Add(suggestion);
                }
            }
        }

        /// <summary>
        /// Writes the whole in-memory set through the file handler on every project save, not only
        /// the suggestions added since the last save.
        /// </summary>
        private void ApplicationServiceOnCurrentProjectWillBeSaved(object sender, EventArgs e)
        {
            miningTagSuggestionsFileHandler.SaveAllMiningTags(FlattenSuggestionsDictionary());
        }
        
        /// <summary>
        /// Builds a new dictionary from the saved entries. An exact repeat of a tag/value pair is
        /// stored once, and the order of first appearance is kept.
        /// </summary>
        private void InitializeSuggestions()
        {
            lock (miningTagSuggestionLUTLock)
            {
                miningTagSuggestionLUT = new Dictionary<MiningTag, List<string>>();

                var miningTagSuggestions = miningTagSuggestionsFileHandler.ReadAllSavedMiningTagInputs();

                foreach (var miningTagSuggestion in miningTagSuggestions)
                {
                    var tag = miningTagSuggestion.Tag;
                    var value = miningTagSuggestion.Value;

                    if (miningTagSuggestionLUT.ContainsKey(tag))
                    {
                        if (!miningTagSuggestionLUT[tag].Contains(value))
                        {
                            miningTagSuggestionLUT[tag].Add(value);
                        }
                    }
                    else
                    {
                        miningTagSuggestionLUT[tag] = new List<string>(){ value };
                    }
                }   
            }
        }

        /// <summary>
        /// An unknown tag gets an empty list stored under it, so this never returns null.
        /// </summary>
        private List<string> GetAllSuggestionsForTag(MiningTag tag)
        {
            lock (miningTagSuggestionLUTLock)
            {
                if (!miningTagSuggestionLUT.ContainsKey(tag))
                {
                    miningTagSuggestionLUT[tag] = new List<string>();
                }
                
                return miningTagSuggestionLUT[tag];   
            }
        }

        /// <summary>
        /// Keeps the first spelling when a tag's values differ only in case. For example, a tag
        /// holding ["Quartz", "quartz", "Pyrite"] becomes the two pairs Quartz and Pyrite.
        /// </summary>
        private List<MiningTagSuggestion> FlattenSuggestionsDictionary()
        {
            lock (miningTagSuggestionLUTLock)
            {
                List<MiningTagSuggestion> miningTagSuggestions = new List<MiningTagSuggestion>();
                
                foreach (var tagSuggestions in miningTagSuggestionLUT)
                {
                    foreach (var suggestion in tagSuggestions.Value)
                    {
                        var duplicateSuggestionAlreadyAdded = miningTagSuggestions.FirstOrDefault(s => s.Tag == tagSuggestions.Key && s.Value.ToLower() == suggestion.ToLower()) != null;

                        if (!duplicateSuggestionAlreadyAdded)
                        {
                            miningTagSuggestions.Add(new MiningTagSuggestion(tagSuggestions.Key, suggestion));   
                        }
                    }
                }

                return miningTagSuggestions;
            }
        }
    }
}
