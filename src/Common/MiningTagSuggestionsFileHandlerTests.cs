/*
 * Unit tests for MiningTagSuggestionsFileHandler that replace every service it resolves with Rhino
 * Mocks stubs, so reading and saving tag suggestions never touches a real disk. The static service
 * locators are pointed at lambdas over this fixture's fields. Setup rebuilds the stubs before each
 * test and wires the chain the handler resolves: analytics locator to configuration provider, file
 * wrapper and serializer factory, and maps container to logging. Each test adds behavior through
 * the Given helpers or direct stubs, constructs the handler, then checks the returned list or
 * whether the serializer's Save ran.
 */
using System;
using System.IO;
using FluentAssertions;
using Maps.Analytics.Plugin.Common.DataContractSerializer;
using Maps.Analytics.Plugin.Services;
using Maps.Common.Services;
using Maps.Common.Services.Logging;
using Maps.Common.Services.ServiceContainer;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.ServiceLocator;
using NUnit.Framework;
using Rhino.Mocks;
using Rhino.Mocks.Constraints;
using SystemInterface.IO;

namespace Maps.Analytics.Plugin.Common
{
    [TestFixture]
    public class MiningTagSuggestionsFileHandlerTests
    {
        private IPluginsServiceLocator analyticsSerivceStub;
        private IServiceContainer mapsServices;
        private IConfigurationProvider configurationProviderStub;
        private IDataContractSerializerWrapperFactory dataContractSerializerWrapperFactoryStub;
        private IFile fileWrapperStub;
        private ILoggingService loggingServiceStub;
        /// <summary>
        /// Serializer handed out by the factory stub for List&lt;MiningTagSuggestion&gt;; tests
        /// stub its Read and Save to simulate file content, parse failures or writes.
        /// </summary>
        private IDataContractSerializerWrapper<System.Collections.Generic.List<MiningTagSuggestion>> dataContractSerializerWrapperStub;

        /// <summary>
        /// Stands in for the deserialized file content; BasicSetupForSerializer returns this same
        /// list instance, so suggestions added after stubbing still show up in the result.
        /// </summary>
        private System.Collections.Generic.List<MiningTagSuggestion> miningSuggestionsOnDiskStub;
        private MiningTagSuggestionsFileHandler fileHandlerUnderTest;

        /// <summary>
        ///     Should be initializing the analytics plugin to static references.
        ///     Should only happen once in Unit Test lifecyle
        /// </summary>
        public MiningTagSuggestionsFileHandlerTests()
        {
            // The lambdas read the fields at resolution time instead of capturing their current
            // values, so the handler gets the fresh stubs Setup creates before each test.
            AnalyticsServices.SetLocationProvider(() => analyticsSerivceStub);
            MapsServices.SetLocationProvider(() => mapsServices);
        }

        /// <summary>
        ///     This code will be executed before each test.
        /// </summary>
        [SetUp]
        public void Setup()
        {
            analyticsSerivceStub = MockRepository.GenerateStub<IPluginsServiceLocator>();
            mapsServices = MockRepository.GenerateStub<IServiceContainer>();
            loggingServiceStub = MockRepository.GenerateStub<ILoggingService>();
            // Logging is resolved through the maps container, not the analytics locator, so it is
            // stubbed there.
            mapsServices.Stub(a => a.GetService<ILoggingService>()).Return(loggingServiceStub);
            //Using a configuration provider stub - just to control folder names for testing purposes
            configurationProviderStub = MockRepository.GenerateStub<IConfigurationProvider>();
            // Returns a fixed folder name; the file and serializer stubs accept any path, so the
            // exact path built from it is never checked.
            configurationProviderStub.Stub(c => c.PerseusVersionAppDataDir).Return("PerseusVersionAppDataDir");
            analyticsSerivceStub.Stub(a => a.GetService<IConfigurationProvider>()).Return(configurationProviderStub);
            miningSuggestionsOnDiskStub = new System.Collections.Generic.List<MiningTagSuggestion>();
            dataContractSerializerWrapperStub = MockRepository.GenerateStub<IDataContractSerializerWrapper<System.Collections.Generic.List<MiningTagSuggestion>>>();
            dataContractSerializerWrapperFactoryStub = MockRepository.GenerateStub<IDataContractSerializerWrapperFactory>();
            // The handler reaches its serializer through this chain: the analytics locator returns
            // the factory, whose Create for this list type returns the serializer stub.
            dataContractSerializerWrapperFactoryStub.Stub(d => d.Create<System.Collections.Generic.List<MiningTagSuggestion>>()).Return(dataContractSerializerWrapperStub);
            analyticsSerivceStub.Stub(a => a.GetService<IDataContractSerializerWrapperFactory>()).Return(dataContractSerializerWrapperFactoryStub);
            fileWrapperStub = MockRepository.GenerateStub<IFile>();
            analyticsSerivceStub.Stub(a => a.GetService<IFile>()).Return(fileWrapperStub);
        }

        /// <summary>
        /// Makes Read return the shared on-disk list for any path.
        /// </summary>
        private void BasicSetupForSerializer()
        {
            dataContractSerializerWrapperStub.Stub(d => d.Read(Arg<string>.Is.Anything))
                .Return(miningSuggestionsOnDiskStub);
        }

        /// <summary>
        /// Exists accepts any path, so the tests pick the missing-file or existing-file case
        /// without depending on the path the handler builds.
        /// </summary>
        private void GivenSavedTagsFileExists()
        {
            fileWrapperStub.Stub(f => f.Exists(Arg<string>.Is.Anything)).Return(true);
        }

        private void GivenSavedTagsFileDoesNotExist()
        {
            fileWrapperStub.Stub(f => f.Exists(Arg<string>.Is.Anything)).Return(false);
        }


        /// <summary>
        ///     This code will be executed after each test, whether it passed or failed.
        /// </summary>
        [TearDown]
        public void TearDown()
        {
            analyticsSerivceStub = null;
            configurationProviderStub = null;
            dataContractSerializerWrapperFactoryStub = null;
            fileWrapperStub = null;
            dataContractSerializerWrapperStub = null;
            miningSuggestionsOnDiskStub = null;
            fileHandlerUnderTest = null;
        }

        /// <summary>
        ///     Test to validate if instance is created without exceptions
        /// </summary>
        [Test]
        public void ConstructorTest()
        {
            // Passes only if construction throws nothing; there is no assertion.
            fileHandlerUnderTest = new MiningTagSuggestionsFileHandler("MineralogyDataDir");
        }

        [Test]
        public void ReadAllSavedMiningTagInputs_FileDoesntExist_ReturnEmptyList()
        {
            // Read is not stubbed in this test; it expects an empty list with only Exists
            // returning false.
            GivenSavedTagsFileDoesNotExist();
            fileHandlerUnderTest = new MiningTagSuggestionsFileHandler("MineralogyDataDir");
            
            System.Collections.Generic.List<MiningTagSuggestion> result = fileHandlerUnderTest.ReadAllSavedMiningTagInputs();

            Assert.AreEqual(0, result.Count, "expected an empty list of suggestions when the saved file containing suggestions doesn't exist");
        }

        [Test]
        public void ReadAllSavedMiningTagInputs_FileExist_ReturnSavedList()
        {
            BasicSetupForSerializer();
            GivenSavedTagsFileExists();
            
            // Both suggestions are added after Read was stubbed; since the stub returns the same
            // list instance, they appear in the result, and the assertions check insertion order,
            // Survey first and Sample second.
            MiningTagSuggestion savedSuggestion1 = new MiningTagSuggestion(MiningTag.Survey, "test value 1");
            MiningTagSuggestion savedSuggestion2 = new MiningTagSuggestion(MiningTag.Sample, "test value 2");
            miningSuggestionsOnDiskStub.Add(savedSuggestion1);
            miningSuggestionsOnDiskStub.Add(savedSuggestion2);

            fileHandlerUnderTest = new MiningTagSuggestionsFileHandler("MineralogyDataDir");
            
            System.Collections.Generic.List<MiningTagSuggestion> result = fileHandlerUnderTest.ReadAllSavedMiningTagInputs();

            Assert.AreEqual(2, result.Count, "expected a list of 2 suggestions");
            Assert.AreEqual(savedSuggestion1, result[0], "Expected suggestion 1 to be the first suggestion loaded");
            Assert.AreEqual(savedSuggestion2, result[1], "Expected suggestion 2 to be the second suggestion loaded");
        }

        [Test]
        public void ReadAllSavedMiningTagInputs_ErrorParsing_ReturnEmptyList()
        {
            GivenSavedTagsFileExists();
            
            fileHandlerUnderTest = new MiningTagSuggestionsFileHandler("MineralogyDataDir");
            
            // Registered after construction, so the throw hits the read made by
            // ReadAllSavedMiningTagInputs; the test expects the exception to be absorbed and an
            // empty list returned.
            dataContractSerializerWrapperStub.Stub(s => s.Read(Arg<string>.Is.Anything)).WhenCalled(p => { throw new Exception("testing error");});

            System.Collections.Generic.List<MiningTagSuggestion> result = fileHandlerUnderTest.ReadAllSavedMiningTagInputs();

            Assert.AreEqual(0, result.Count, "expected an empty list of suggestions if an error happens during parsing of the existing tags file.");
        }

        [Test]
        public void SaveAllMiningTags_SerializerSaves()
        {
            //given
            bool saveRequested = false;
            // WhenCalled sets the captured flag, which is how the test observes that Save ran with
            // any path and list.
            dataContractSerializerWrapperStub.Stub(d => d.Save(Arg<string>.Is.Anything,Arg<System.Collections.Generic.List<MiningTagSuggestion>>.Is.Anything)).WhenCalled(p => { saveRequested = true; });

            fileHandlerUnderTest = new MiningTagSuggestionsFileHandler("MineralogyDataDir");

            //when
            fileHandlerUnderTest.SaveAllMiningTags(new System.Collections.Generic.List<MiningTagSuggestion>());

            //then
            Assert.IsTrue(saveRequested, "Expected save to be called on the data contract serializer to ensure writing to disk, but it wasn't");
        }

    }
}
