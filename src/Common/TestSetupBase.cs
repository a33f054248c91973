/*
 * Abstract base for NUnit fixtures that need the maps service container: it points the static
 * locator at a stub container, fills it with logging and performance-logging stubs before each
 * test and clears them after. Derived fixtures inherit these virtual hooks and can override them.
 */
using Rendario.Applications.Common.Services.PerformanceLoggingService;
using Maps.Common.Services;
using Maps.Common.Services.Logging;
using Maps.Common.Services.ServiceContainer;
using Maps.Plugins.Interfaces.Services.ServiceLocator;
using NUnit.Framework;
using Rhino.Mocks;

namespace Maps.Analytics.Plugin.Common
{
    public abstract class TestSetupBase
    {
        /// <summary>
        /// Static, so every fixture instance shares it; the locator lambda reads it on each
        /// resolution and therefore sees the stub made by the latest SetUp.
        /// </summary>
        protected static IServiceContainer ServiceContainerStub;
        protected ILoggingService LoggingService;
        protected IPerformanceLoggingService PerformanceLoggingService;

        protected TestSetupBase()
        {
            MapsServices.SetLocationProvider(() => ServiceContainerStub);
        }

        /// <summary>
        ///     This code will be executed before each test.
        /// </summary>
        [SetUp]
        public virtual void SetUp()
        {
            ServiceContainerStub = MockRepository.GenerateStub<IServiceContainer>();
            LoggingService = MockRepository.GenerateStub<ILoggingService>();
            ServiceContainerStub.Stub(s => s.GetService<ILoggingService>()).Return(LoggingService);
            PerformanceLoggingService = MockRepository.GenerateStub<IPerformanceLoggingService>();
            // IgnoreArguments makes Log return a stub performance log for any arguments, not only
            // null and the originator named here.
            PerformanceLoggingService.Stub(s => s.Log(null, Originator.DigitalAutofocus))
                .IgnoreArguments().Return(
                    MockRepository.GenerateStub<IPerformanceLog>());
            ServiceContainerStub.Stub(s => s.GetService<IPerformanceLoggingService>())
                .Return(PerformanceLoggingService);
        }

        /// <summary>
        ///     This code will be executed after each test, whether it passed or failed.
        /// </summary>
        [TearDown]
        public virtual void TearDown()
        {
            ServiceContainerStub = null;
            LoggingService = null;
            PerformanceLoggingService = null;
        }
    }
}
