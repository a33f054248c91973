/*
 * Tests the service that keeps per-tag text suggestions: it is expected to load saved entries at
 * construction, list them per MiningTag with an optional case-insensitive filter, ignore empty,
 * null and duplicate additions, and ask for all of them to be saved when the current project is
 * about to be saved. The service takes no arguments and finds its file handler and application
 * service through AnalyticsServices, whose provider this fixture points at a locator stub rebuilt
 * in each SetUp. Each test must stub ReadAllSavedMiningTagInputs before constructing the service,
 * because construction reads the saved suggestions then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FluentAssertions;
using Maps.Analytics.Plugin.Common;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.ServiceLocator;
using NUnit.Framework;
using Rhino.Mocks;

namespace Maps.Analytics.Plugin.Services.MiningTagSuggestionService
{
    [TestFixture]
    public class MiningTagSuggestionServiceTests
    {
        /// <summary>
        /// Replaced in every SetUp; the provider lambda reads this field when called, so it always
        /// hands out the current test's stub.
        /// </summary>
        private IPluginsServiceLocator analyticsSerivceStub;
        private IApplicationService applicationServiceStub;
        private IMiningTagSuggestionsFileHandler miningTagSuggestionsFileHandlerStub;
        private MiningTagSuggestionService serviceUnderTest;

        /// <summary>
        /// The provider is set once per fixture instance, but because the lambda captures the field
        /// and not its value, each test's new locator stub is seen without setting the provider
        /// again.
        /// </summary>
        public MiningTagSuggestionServiceTests()
        {
            AnalyticsServices.SetLocationProvider(() => analyticsSerivceStub);
        }

        [SetUp]
        public void Setup()
        {
            // Each GetService request for the file handler or the application service returns the
            // matching stub made here.
            analyticsSerivceStub = MockRepository.GenerateStub<IPluginsServiceLocator>();
            miningTagSuggestionsFileHandlerStub = MockRepository.GenerateStub<IMiningTagSuggestionsFileHandler>();
            analyticsSerivceStub.Stub(a => a.GetService<IMiningTagSuggestionsFileHandler>()).Return(miningTagSuggestionsFileHandlerStub);
            applicationServiceStub = MockRepository.GenerateStub<IApplicationService>();
            analyticsSerivceStub.Stub(a => a.GetService<IApplicationService>()).Return(applicationServiceStub);
        }

        [TearDown]
        public void TearDown()
        {
            // Cleared after each test; SetUp builds a new locator and stubs, and each test
            // constructs its own service.
            analyticsSerivceStub = null;
            applicationServiceStub = null;
            miningTagSuggestionsFileHandlerStub = null;
            serviceUnderTest = null;
        }

        [Test]
        public void ConstructorTest()
        {
            // No assertion: the test passes when construction over an empty saved list throws
            // nothing.
            miningTagSuggestionsFileHandlerStub.Stub(m => m.ReadAllSavedMiningTagInputs()).Return(new List<MiningTagSuggestion>());

            serviceUnderTest = new MiningTagSuggestionService();
        }

        /// <summary>
        /// Stubs an empty saved list; must run before the service is constructed, since
        /// construction reads it.
        /// </summary>
        private void SetupWithNoSavedMiningTagsSuggestionsSaved()
        {
            miningTagSuggestionsFileHandlerStub.Stub(m => m.ReadAllSavedMiningTagInputs()).Return(new List<MiningTagSuggestion>());
        }

        [Test]
        public void SavedTagsProperlyInitialized()
        {
            var onlySavedTagType = MiningTag.Survey;
            string onlySavedTagValue = "test survey";
            // One Survey entry is the whole saved list, so Survey should yield exactly that text
            // and every other tag nothing.
            MiningTagSuggestion savedTag = new MiningTagSuggestion(onlySavedTagType, onlySavedTagValue);
            List<MiningTagSuggestion> fileHandlerResult = new List<MiningTagSuggestion> {savedTag};
            miningTagSuggestionsFileHandlerStub.Stub(m => m.ReadAllSavedMiningTagInputs()).Return(fileHandlerResult);
            serviceUnderTest = new MiningTagSuggestionService();
            // GetTagSuggestion returns a list of strings indexed directly, here expected to hold
            // only the saved value.
            var onlySavedSuggestions = serviceUnderTest.GetTagSuggestion(onlySavedTagType);
            Assert.AreEqual(1, onlySavedSuggestions.Count, $"Expected 1 saved tag for expected type, but there was {onlySavedSuggestions.Count}");
            Assert.AreEqual(onlySavedTagValue, onlySavedSuggestions[0], $"Expected value of only saved mining tag to be {onlySavedTagValue}, but was {onlySavedSuggestions[0]}");

            // Every other MiningTag value must give an empty list rather than null, as Count is
            // read on each result.
            var otherTypes = Enum.GetValues(typeof(MiningTag)).Cast<MiningTag>().Where(tag => tag != onlySavedTagType);
            foreach (var miningTagType in otherTypes)
            {
                var otherTagSuggestions = serviceUnderTest.GetTagSuggestion(miningTagType);
                Assert.AreEqual(0, otherTagSuggestions.Count, $"Expected suggestions for type {miningTagType} are empty, but had {otherTagSuggestions.Count} entries.");
            }
        }

        [Test]
        public void GetTagSuggestion_WithFilter_Filters()
        {
            var tagType = MiningTag.Survey;
            string suggestionText1 = "First Entry";
            string suggestionText2 = "Second Entry";
            MiningTagSuggestion suggestion1 = new MiningTagSuggestion(tagType, suggestionText1);
            MiningTagSuggestion suggestion2 = new MiningTagSuggestion(tagType, suggestionText2);
            List<MiningTagSuggestion> fileHandlerResult = new List<MiningTagSuggestion> { suggestion1, suggestion2 };
            miningTagSuggestionsFileHandlerStub.Stub(m => m.ReadAllSavedMiningTagInputs()).Return(fileHandlerResult);
            serviceUnderTest = new MiningTagSuggestionService();
            // With saved entries "First Entry" and "Second Entry", the filter "First" keeps one
            // result: "First Entry".
            var result = serviceUnderTest.GetTagSuggestion(tagType, "First");
            Assert.AreEqual(1, result.Count, $"expected 1 result from filtered tags, but got {result.Count}");
            Assert.AreEqual(suggestionText1, result[0], $"expected result from filtered tags to be {suggestionText1} but was {result[0]}");
        }

        [Test]
        public void GetTagSuggestion_WithFilter_Filters_CaseInsensitive()
        {
            var tagType = MiningTag.Survey;
            string suggestionText1 = "First Entry";
            string suggestionText2 = "Second Entry";
            MiningTagSuggestion suggestion1 = new MiningTagSuggestion(tagType, suggestionText1);
            MiningTagSuggestion suggestion2 = new MiningTagSuggestion(tagType, suggestionText2);
            List<MiningTagSuggestion> fileHandlerResult = new List<MiningTagSuggestion> { suggestion1, suggestion2 };
            miningTagSuggestionsFileHandlerStub.Stub(m => m.ReadAllSavedMiningTagInputs()).Return(fileHandlerResult);
            serviceUnderTest = new MiningTagSuggestionService();
            // The lower-case filter "first" still matches "First Entry", so matching must ignore
            // case.
            var result = serviceUnderTest.GetTagSuggestion(tagType, "first");
            Assert.AreEqual(1, result.Count, $"expected 1 result from filtered tags, but got {result.Count}");
            Assert.AreEqual(suggestionText1, result[0], $"expected result from filtered tags to be {suggestionText1} but was {result[0]}");
        }

        [Test]
        public void AddTagSuggestion_EmptyString_NotAdded()
        {
            SetupWithNoSavedMiningTagsSuggestionsSaved();
            var tagType = MiningTag.Sample;
            serviceUnderTest = new MiningTagSuggestionService();
            Assert.AreEqual(0, serviceUnderTest.GetTagSuggestion(tagType).Count,
                "expected there to be no saved suggestions for the used tag at the start of the test");
            // Empty text is expected to be ignored, leaving the count at 0.
            serviceUnderTest.AddTagSuggestion(tagType, string.Empty);
            Assert.AreEqual(0, serviceUnderTest.GetTagSuggestion(tagType).Count,
                "expected no suggestion added since suggestion was empty");
        }

        [Test]
        public void AddTagSuggestion_Null_NotAdded()
        {
            SetupWithNoSavedMiningTagsSuggestionsSaved();
            var tagType = MiningTag.Sample;
            serviceUnderTest = new MiningTagSuggestionService();
            Assert.AreEqual(0, serviceUnderTest.GetTagSuggestion(tagType).Count,
                "expected there to be no saved suggestions for the used tag at the start of the test");
            // Null must be ignored too, without an exception and with the count still 0.
            serviceUnderTest.AddTagSuggestion(tagType, null);
            Assert.AreEqual(0, serviceUnderTest.GetTagSuggestion(tagType).Count,
                "expected no suggestion added since suggestion was null");
        }

        [Test]
        public void AddTagSuggestion_DontAddDuplicate()
        {
            SetupWithNoSavedMiningTagsSuggestionsSaved();
            var tagType = MiningTag.Sample;
            string tagText = "input";
            serviceUnderTest = new MiningTagSuggestionService();
            Assert.AreEqual(0, serviceUnderTest.GetTagSuggestion(tagType).Count, 
                "expected there to be no saved suggestions for the used tag at the start of the test");
            // Adding "input" twice for Sample must leave a single entry, so the second call has to
            // change nothing.
            serviceUnderTest.AddTagSuggestion(tagType, tagText);
            serviceUnderTest.AddTagSuggestion(tagType, tagText);
            Assert.AreEqual(1, serviceUnderTest.GetTagSuggestion(tagType).Count, 
                "expected to only have added a value once if requested to add the same thing twice.");
            Assert.AreEqual(tagText, serviceUnderTest.GetTagSuggestion(tagType)[0],
                "suggestion added has the incorrect value");

        }

        [Test]
        public void AddTagSuggestion_ValidInput_Adds()
        {
            SetupWithNoSavedMiningTagsSuggestionsSaved();
            var tagType = MiningTag.Sample;
            string tagText = "input";
            serviceUnderTest = new MiningTagSuggestionService();
            Assert.AreEqual(0, serviceUnderTest.GetTagSuggestion(tagType).Count,
                "expected there to be no saved suggestions for the used tag at the start of the test");
            serviceUnderTest.AddTagSuggestion(tagType, tagText);
            Assert.AreEqual(1, serviceUnderTest.GetTagSuggestion(tagType).Count,
                "expected to only have added a value once if requested to add the same thing twice.");
            // The stored suggestion is the text exactly as it was added.
            Assert.AreEqual(tagText, serviceUnderTest.GetTagSuggestion(tagType)[0],
                "suggestion added has the incorrect value");
        }

        [Test]
        public void ProjectSaveTriggersSaveSuggestions()
        {
            SetupWithNoSavedMiningTagsSuggestionsSaved();
            bool saveSuggestionsToDiskRequested = false;
            // Is.Anything matches whatever list the service passes; WhenCalled records only that a
            // save was requested, not what was in it.
            miningTagSuggestionsFileHandlerStub.Stub(f => f.SaveAllMiningTags(Arg<List<MiningTagSuggestion>>.Is.Anything))
                .WhenCalled(p => saveSuggestionsToDiskRequested = true);
            serviceUnderTest = new MiningTagSuggestionService();

            // Raises CurrentProjectWillBeSaved with null sender and arguments; the handler the
            // service attached during construction must call SaveAllMiningTags, and must not fail
            // on those null arguments.
            applicationServiceStub.Raise(a => a.CurrentProjectWillBeSaved += null, null, null);
            Assert.IsTrue(saveSuggestionsToDiskRequested,
                "Missing request to save current collection of mining tag suggestions to disk when the current project is about to save.");
        }
    }
}
