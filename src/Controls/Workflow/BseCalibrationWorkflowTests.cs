/*
 * Checks that BseCalibrationWorkflow.CanStartWorkflow mirrors
 * INanominAppService.IsNanominInstalled for both true and false. The constructor hooks
 * AnalyticsServices to a lambda over the instance field, and SetUp replaces that locator with a
 * fresh stub that returns a new nanomin service stub.
 */
using Maps.Analytics.Plugin.Services;
using Maps.Analytics.Plugin.Services.NanominAppService;
using Maps.Plugins.Interfaces.Services.ServiceLocator;
using NUnit.Framework;
using Rhino.Mocks;

namespace Maps.Analytics.Plugin.Controls.Workflow
{
    [TestFixture]
    public class BseCalibrationWorkflowTests
    {
        /// <summary>
        /// These are plain instance fields; the lambda captures this instance and reads whichever
        /// stub SetUp assigned last.
        /// </summary>
        private IPluginsServiceLocator analyticsServicesStub;
        private INanominAppService nanominAppService;

        public BseCalibrationWorkflowTests()
        {
            AnalyticsServices.SetLocationProvider(() =>analyticsServicesStub);
        }

        [SetUp]
        public void SetUp()
        {
            analyticsServicesStub = MockRepository.GenerateStub<IPluginsServiceLocator>();
            nanominAppService = MockRepository.GenerateStub<INanominAppService>();

            analyticsServicesStub.Stub(a => a.GetService<INanominAppService>()).Return(nanominAppService);
        }

        [Test]
        [TestCase(true)]
        [TestCase(false)]
        public void CanStartWorkflowReflectsNanominInstalled(bool nanominInstalled)
        {
            // Stubbed before the workflow is constructed, so the value is in place whenever the
            // workflow reads it.
            nanominAppService.Stub(n => n.IsNanominInstalled).Return(nanominInstalled);

            BseCalibrationWorkflow target = new BseCalibrationWorkflow();

            Assert.AreEqual(nanominInstalled, target.CanStartWorkflow, $"Expected the ability to start the bse workflow to match the fact that nanomin is installed, but didn't.");
        }
    }
}
