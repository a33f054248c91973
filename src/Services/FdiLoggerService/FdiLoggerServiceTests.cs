/*
 * Tests that FdiLoggerService passes its info and error calls on to the ILoggingService it gets
 * through the MapsServices locator. The constructor points the locator at a thread-static
 * container stub. Each Setup replaces that stub, registers a fresh logging mock in it, and only
 * then builds the service, so a lookup made during construction already finds the mock. Each test
 * sets a flag from a WhenCalled callback on the mock, calls the service, and asserts that the flag
 * was set.
 */
using Maps.Common.Services.ServiceContainer;
using Maps.Common.Services.Logging;
using Maps.Common.Services;
using NUnit.Framework;
using Rhino.Mocks;
using System;

namespace Maps.Analytics.Plugin.Services.FdiLoggerService
{
    [TestFixture]
    public class FdiLoggerServiceTests
    {
        /// <summary>
        /// Thread-static, and the provider lambda reads this field on every lookup rather than
        /// capturing its value, so each thread sees the stub that its own Setup stored.
        /// </summary>
        [ThreadStatic]
        static IServiceContainer serviceContainerStub = null;
        FdiLoggerService service;
        ILoggingService loggingService;

        public FdiLoggerServiceTests()
        {
            MapsServices.SetLocationProvider(() => serviceContainerStub);
        }

        [SetUp]
        public void Setup()
        {
            serviceContainerStub = MockRepository.GenerateStub<IServiceContainer>();
            
            loggingService = MockRepository.GenerateMock<ILoggingService>();
            serviceContainerStub.Stub(i => i.GetService<ILoggingService>()).
                Return(loggingService);

            service = new FdiLoggerService();
        }

        [TearDown]
        public void TearDown()
        {
            service = null;
            loggingService = null;
            serviceContainerStub = null;
        }

        [Test]
        public void EnsureLogIsSentToLogger()
        {
            // Arrange
            bool loggerWasCalledWithContents = false;

            // Any pair of strings matches, so the flag proves only that LogInfo reached the
            // logger, not which text was passed.
            loggingService.Stub(ls => ls.LogInfo(Arg<string>.Is.Anything, Arg<string>.Is.Anything)).WhenCalled((param) => loggerWasCalledWithContents = true);                  // Unit Under Test does: LogInfo(...)  internally

            // Act
            service.LogInfo("log message", "dummy");

            // Assert
            Assert.IsTrue(loggerWasCalledWithContents, "FdiLoggerService had Log called but didn't send the correct log message to the internal logger");
        }

        [Test]
        public void EnsureLogErrorIsSentToLogger()
        {
            // Arrange
            bool loggerWasCalledWithContents = false;

            // IgnoreArguments drops the argument constraints, so any LogError call on the mock
            // sets the flag.
            loggingService.Stub(ls => ls.LogError(Arg<string>.Is.Anything, Arg<string>.Is.Anything, Arg<Exception>.Is.Anything)).IgnoreArguments().WhenCalled((param) => loggerWasCalledWithContents = true);          // Unit Under Test doe: LogError(x, y, z)  internally

            // Act
            service.LogError("log message", new Exception(), "originator");

            // Assert
            Assert.IsTrue(loggerWasCalledWithContents, "FdiLoggerService had LogError called but didn't send the correct log message to the internal logger");
        }

        [Test]
        public void ZEnsureExceptionPassedInLogErrorToLogger()
        {
            // Arrange
            Exception ex = new Exception("test Exception");

            bool exceptionPassed = false;
            // Is.Equal compares with Equals, which Exception does not override, so the flag is set
            // only when this exact ex instance is forwarded; a wrapped or newly created exception
            // leaves it false.
            loggingService.Stub(ls => ls.LogError(Arg<string>.Is.Anything, Arg<string>.Is.Anything, Arg<Exception>.Is.Equal(ex)))
                .WhenCalled((param) => exceptionPassed = true);                                                                   // Unit Under Test doe: LogError(x, y, ex)  internally
            
            // Act
            service.LogError("log message", ex, "originator");

            // Assert
            Assert.IsTrue(exceptionPassed, "FdiLoggerService had LogError called with an exception but didn't send the exception to the internal logger");
        }
    }
}
