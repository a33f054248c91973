/*
 * Keeps remembered mining tag values as a list in MiningTags.xml inside a given mineralogy data
 * folder, using one serializer per handler. Reading a missing or unreadable file gives an empty
 * list instead of throwing. Saving hands the whole list to the serializer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using Maps.Plugins.Services;
using SystemInterface.IO;
using Maps.Analytics.Plugin.Services;
using Maps.Analytics.Plugin.Common.DataContractSerializer;

namespace Maps.Analytics.Plugin.Common
{
    public class MiningTagSuggestionsFileHandler : IMiningTagSuggestionsFileHandler
    {
        // Variables
        private readonly string miningTagSuggestionsFile;
        private readonly IDataContractSerializerWrapper<List<MiningTagSuggestion>> miningTagsDataContractSerializer;

        // Properties
        private IFile fileWrapper => AnalyticsServices.Get<IFile>();
        private IDataContractSerializerWrapperFactory DataContractSerializerWrapperFactory => AnalyticsServices.Get<IDataContractSerializerWrapperFactory>();
        
        // Constructors
        public MiningTagSuggestionsFileHandler(string mineralogyDataDir)
        {
            this.miningTagSuggestionsFile = Path.Combine(mineralogyDataDir, "MiningTags.xml");
            // The serializer factory is resolved at construction, so it must be registered in
            // AnalyticsServices before a handler is created.
            this.miningTagsDataContractSerializer = this.DataContractSerializerWrapperFactory.Create<List<MiningTagSuggestion>>();
        }
        
        // Public methods
        public List<MiningTagSuggestion> ReadAllSavedMiningTagInputs()
        {
            if (!fileWrapper.Exists(miningTagSuggestionsFile))
            {
                return new List<MiningTagSuggestion>();
            }

            var message = $"Error parsing saved mining tags. Create new empty list of tag suggestions.";

            try
            {
                return miningTagsDataContractSerializer.Read(miningTagSuggestionsFile);
            }
            catch (Exception ex)
            {
                // Any exception from reading is logged and replaced by an empty list, not only
                // parse errors, so callers see a corrupt file the same as an empty one.
                Log.Error(message, ex);
                return new List<MiningTagSuggestion>();
            }
        }

        public void SaveAllMiningTags(List<MiningTagSuggestion> suggestions)
        {
            miningTagsDataContractSerializer.Save(miningTagSuggestionsFile, suggestions);
        }
    }
    
    /// <summary>
    /// One remembered tag-and-value pair; the parameterless constructor leaves both members unset.
    /// </summary>
    [DataContract(IsReference = true)]
    public class MiningTagSuggestion
    {
        // DataMembers
        [DataMember] public MiningTag Tag { get; set; }
        [DataMember] public string Value { get; set; }
        
        // Constructors
        public MiningTagSuggestion()
        {
            
        }
        
        public MiningTagSuggestion(MiningTag tag, string value)
        {
            this.Tag = tag;
            this.Value = value;
        }
    }
}
