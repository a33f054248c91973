/*
 * Unit tests for TemplateService.CreateTemplate and SaveTemplate. The service's saved templates
 * are read back from a stubbed Configuration. SetUp builds a chain: a locator stub returns an
 * IConfigurationService stub, whose Configuration property returns configurationMock. A new
 * TemplateService is created only after that chain is in place. Tests then inspect
 * configurationMock.Templates directly to see what the service added or replaced for a given maps
 * template id.
 */
using System;

using Maps.Analytics.Plugin.Services.ConfigurationService;
using Maps.Plugins.Interfaces.Services;
using NUnit.Framework;
using Rhino.Mocks;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset;

namespace Maps.Analytics.Plugin.Services.TemplateService
{
    [TestFixture]
    public class TemplateServiceTests
    {
        /// <summary>
        /// ThreadStatic gives each thread its own copy of this field. The constructor's lambda
        /// reads the copy belonging to the thread that calls it, so a lookup from a thread other
        /// than the one SetUp ran on sees null.
        /// </summary>
        [ThreadStatic]
        private static Maps.Plugins.Interfaces.Services.ServiceLocator.IPluginsServiceLocator serviceLocatorStub;
        private ITemplateService templateService;
        private IConfigurationService configurationService;
        private Configuration configurationMock;
        private Guid mapsTemplateGuid;

        public TemplateServiceTests()
        {
            AnalyticsServices.SetLocationProvider(() => serviceLocatorStub);
        }

        [SetUp]
        public void Setup()
        {
            // Creates a service locator stub which can be used for other plugin services
            serviceLocatorStub = MockRepository.GenerateStub<Maps.Plugins.Interfaces.Services.ServiceLocator.IPluginsServiceLocator>();
            configurationService = MockRepository.GenerateStub<IConfigurationService>();
            serviceLocatorStub.Stub(i => i.GetService<IConfigurationService>()).Return(configurationService);
            // The tests rely on this Configuration stub's Templates collection starting empty, as
            // asserted in the no-duplicates and new-template tests, and growing when the service
            // adds to it.
            configurationMock = MockRepository.GenerateStub<Configuration>();
            configurationService.Stub(i => i.Configuration).Return(configurationMock);
            // Every CreateTemplate and SaveTemplate call within one test uses this same id. That
            // is what makes the duplicate and update tests hit the same entry.
            mapsTemplateGuid = Guid.NewGuid();
            templateService = new TemplateService();
        }

        [TearDown]
        public void TearDown()
        {
            serviceLocatorStub = null;
            templateService = null;
            configurationService = null;
        }
        #region helper methods

        /// <summary>
        /// Each dataset made here gets its own new Guid as Id. The update tests rely on this to
        /// tell version 1 from version 2 by their ids.
        /// </summary>
        private IAnalyticsDataset CreateAnalyticsDataSetMock(bool acquisitionEnabled = true)
        {
            var returnObj = MockRepository.GenerateStub<IAnalyticsDataset>();
            // The stubbed Id returns the same Guid on every read of this dataset, so comparisons
            // against analyticsDataset.Id later in a test stay stable.
            returnObj.Stub(a => a.Id).Return(Guid.NewGuid());
            returnObj.IsAcquisitionEnabled = acquisitionEnabled;
            return returnObj;
        }
        #endregion

        #region CreateTemplate

        /// <summary>
        /// Expects the returned template to carry the maps template guid passed in, unchanged.
        /// </summary>
        [Test]
        public void CreateTemplate_SetsMapsTemplateId()
        {
            // Arrange
            IAnalyticsDataset analyticsDataset = CreateAnalyticsDataSetMock();

            // Test
            var template = templateService.CreateTemplate(mapsTemplateGuid, analyticsDataset);

            // Assert that the maps template id is correct.
            Assert.AreEqual(mapsTemplateGuid, template.MapsTemplateId, "passed maps template id is not being set correctly in created template.");
        }

        [Test]
        public void CreateTemplate_SetsAnalyticsDatasetId()
        {
            // Arrange
            IAnalyticsDataset analyticsDataset = CreateAnalyticsDataSetMock();

            // Test
            var template = templateService.CreateTemplate(mapsTemplateGuid, analyticsDataset);

            // Assert that the analytics dataset id is correct.
            Assert.AreEqual(analyticsDataset.Id, template.AnalyticsDatasetId, "passed maps template id is not being set correctly in created template.");
        }

        /// <summary>
        /// Running with both true and false means a service that always set one fixed value could
        /// not pass both cases.
        /// </summary>
        [TestCase(true)]
        [TestCase(false)]
        [Test]
        public void CreateTemplate_SetsIsAcquisitionEnabled(bool isAcquisitionEnabled)
        {
            // Arrange

            IAnalyticsDataset analyticsDataset = CreateAnalyticsDataSetMock(isAcquisitionEnabled);

            // Test
            var template = templateService.CreateTemplate(mapsTemplateGuid, analyticsDataset);

            // Assert that IsAcquisitionEnabled is correct.
            Assert.AreEqual(isAcquisitionEnabled, template.IsAcquisitionEnabled, "IsAcquisitionEnabled is not being set correctly in created template.");
        }

        [Test]
        public void CreateTemplate_AddsTemplateToConfiguration()
        {
            // Arrange
            IAnalyticsDataset analyticsDataset = CreateAnalyticsDataSetMock();
            var preCount = configurationMock.Templates.Count;

            // Test
            templateService.CreateTemplate(mapsTemplateGuid, analyticsDataset);

            // Assert
            var postCount = configurationMock.Templates.Count;
            // Together these checks demand that exactly one entry was added to an empty
            // collection.
            Assert.AreNotEqual(preCount, postCount, "number of templates in config should be different after a new template is created.");
            Assert.AreEqual(1, postCount, "Expected to have one template added to the configuration during creation of a new template.");
        }

        [Test]
        public void CreateTemplate_NoDuplicates()
        {
            // Arrange
            IAnalyticsDataset analyticsDataset = CreateAnalyticsDataSetMock();

            // Test
            var preCount = configurationMock.Templates.Count;
            Assert.AreEqual(0, preCount, "expected 0 templates saved at start of test");
            templateService.CreateTemplate(mapsTemplateGuid, analyticsDataset);

            // Assert that there is only 1 template
            var midCount = configurationMock.Templates.Count;
            Assert.AreEqual(1, midCount, "Expected to have one template added to the configuration during creation of a new template.");

            // Second call with the same maps guid and the same dataset. The count must stay at 1,
            // so the service has to match the existing entry rather than append another.
            templateService.CreateTemplate(mapsTemplateGuid, analyticsDataset);

            // Assert that there is still only 1
            var postCount = configurationMock.Templates.Count;
            Assert.AreEqual(1, postCount, "Expected to have one template in list of available templates if the same template was added twice.");
        }

        [Test]
        public void CreateTemplate_UpdateExistingIfExists()
        {
            // Arrange
            IAnalyticsDataset analyticsDataset = CreateAnalyticsDataSetMock();
            // A second dataset with a different Id but the same maps guid, standing for an updated
            // version of the first.
            IAnalyticsDataset analyticsDatasetVer2 = CreateAnalyticsDataSetMock();

            templateService.CreateTemplate(mapsTemplateGuid, analyticsDataset);
            Template.AnalyticsTemplate originalTemplate = configurationMock.Templates[0]; // keep a copy of the orginal analytics template 

            // Test
            templateService.CreateTemplate(mapsTemplateGuid, analyticsDatasetVer2);

            // Index 0 is read again because the collection should still hold a single entry for
            // this maps guid.
            Template.AnalyticsTemplate templateForVer2 = configurationMock.Templates[0];

            // Assert
            Assert.AreNotEqual(originalTemplate, templateForVer2, "Expected the saved dataset mapped to a maps template guid changes if it is saved again with an updated dataset.");
        }
        # endregion

        #region SaveTemplate
        [Test]
        public void SaveTemplate_UpdateExistingIfExists()
        {
            // Arrange
            IAnalyticsDataset analyticsDataset = CreateAnalyticsDataSetMock();
            IAnalyticsDataset analyticsDatasetVer2 = CreateAnalyticsDataSetMock();

            templateService.CreateTemplate(mapsTemplateGuid, analyticsDataset);

            Template.AnalyticsTemplate template = configurationMock.Templates[0];
            // Confirms version 1 points at dataset 1's id before SaveTemplate runs, so the later
            // inequality shows a real change.
            Assert.AreEqual(template.AnalyticsDatasetId, analyticsDataset.Id, "Expect the saved template version 1 is based on analytics dataset 1 settings but was not");

            // Test
            templateService.SaveTemplate(mapsTemplateGuid, analyticsDatasetVer2);

            // SaveTemplate with an existing maps guid is expected to update that same slot, so
            // index 0 is read again rather than searching for a new entry.
            Template.AnalyticsTemplate templateAfterNewSave = configurationMock.Templates[0];

            // Assert
            Assert.AreNotEqual(analyticsDataset.Id, templateAfterNewSave.AnalyticsDatasetId, string.Format("Expect the saved template version 2 is based on {0}",templateAfterNewSave));
        }

        [Test]
        public void SaveTemplate_SaveToNewTemplateWhenNoTemplateExists()
        {
            // Arrange
            IAnalyticsDataset analyticsDataset = CreateAnalyticsDataSetMock();
            // A fresh SetUp leaves Templates empty, so SaveTemplate cannot find an existing entry
            // and must take its create path.
            Assert.IsTrue(configurationMock.Templates.Count == 0, "Templates count should be 0 at the start but was not.");

            // Test
            templateService.SaveTemplate(mapsTemplateGuid, analyticsDataset);

            // Assert
            Assert.IsTrue(configurationMock.Templates.Count == 1, "Templates count should be 1 when new template was added but was not.");
            // The single new entry must carry the dataset's Id, showing SaveTemplate fills the
            // template as CreateTemplate does.
            Template.AnalyticsTemplate template = configurationMock.Templates[0];
            Assert.AreEqual(analyticsDataset.Id, template.AnalyticsDatasetId, "Expect the new template created will match analytics dataset settings but was not");
        }
        #endregion
    }
} 
