using Rendario.Applications.Common.Services.PerformanceLoggingService;
using Maps.Common.Services;
using Maps.Common.Services.Logging;

namespace Maps.Analytics.Plugin.Properties
{
    // We use components from other projects which also expose the PerformanceLoggingService
    // With this class we provide an internal wrapper around the PerformanceLoggingService
    // See Log() for more information
    internal static class Performance
    {
        /// <summary>
        /// The service is resolved on every access rather than cached, so a logging service
        /// registered after this class is first used is still picked up.
        /// </summary>
        private static IPerformanceLoggingService PerformanceLoggingService => MapsServices.GetService<IPerformanceLoggingService>();

        /// <summary>
        /// Start tracking the execution time a method or action takes.
        /// When disposed, the IPerformanceLog will write the performance log message.
        /// IPerformanceLog will stop tracking the execution time when disposed.
        /// <code>
        /// <example>
        /// <![CDATA[
        /// public void ExampleForTracingAMethod()
        /// {
        ///   Log("MyMethod");
        ///   DoSomething();
        ///   ... Up to 500ms later ...
        /// }
        /// ]]>
        /// </example>
        /// </code>
        /// </summary>
        /// <param name="tag">
        /// A descriptive tag (method name) to identify the process that is tracked.
        /// Examples: GetImage, FetchDatasetFiles.
        /// </param>
        /// <param name="param">
        /// An array of additional parameters that should be logged to make debugging
        /// easier.
        /// </param>
        /// <returns>An instance of <see cref="IPerformanceLog" /> which is used to track the elapsed time.</returns>
        public static IPerformanceLog Log(string tag, params string[] param)
        {
            // Every entry is tagged with Originator.Plugin, which keeps this plugin's timings
            // apart from those of other components using the same logging service.
            return PerformanceLoggingService.Log(tag, Originator.Plugin, param);
        }
    }
}
