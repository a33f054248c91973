// The example host: a stand-in for the host application that loads the plug-in (not the real product).
using Maps.Analytics.Plugin.Properties;
using Maps.Analytics.Plugin.Services;
using Maps.Common.Services;
using Maps.Common.Services.Logging;
using Maps.Common.Services.ServiceContainer;
using Maps.Licensing;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Workflow;
using Maps.Plugins.Services.AnalyticsService;
using Maps.Plugins.Services.Host;
using Maps.Plugins.Services.ServiceLocator;
using Maps.Stubs.Devices;
using Rendario.Applications.Common.Services.PerformanceLoggingService;
using System;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Maps.Analytics.Plugin.Example
{
    /// <summary>
    /// Does the host's part: creates its services, composes the plug-in with MEF, initializes it,
    /// shows what it registered and closes it.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            var dataFolder = Path.Combine(Path.GetTempPath(), "Maps.Analytics.Example");
            Console.WriteLine($"Data folder: {dataFolder}");

            var logging = new LoggingService();
            var population = new PopulationService();
            var analytics = new HostAnalyticsService();
            var jobDirector = new JobDirector(population.JobEngines);

            // The host's container: the locator handed to Initialize and the one MapsServices reaches.
            var host = new ServiceContainer();
            foreach (var service in new object[]
                     {
                         logging, new PerformanceLoggingService(), new LicenseService(), new ConfigurationProvider(dataFolder),
                         new ApplicationService(), new SelectionService(), new LayersManagerService(), new HolderService(),
                         new DialogService(), new DispatcherService(), new ViewLookupService(), new StitchingService(),
                         new WorkflowService(), new HistogramService(), population, analytics, jobDirector,
                         new StandInMicroscope(PluginIds.TemPlugin, dataFolder)
                     })
            {
                host.AddService(service);
            }

            MapsServices.SetLocationProvider(() => host);

            var catalog = new AssemblyCatalog(Assembly.Load("Maps.Analytics.Plugin"));
            var plugins = new CompositionContainer(catalog).GetExportedValues<IPluginFactory>().ToList();
            foreach (var plugin in plugins)
            {
                var name = (plugin as IPluginDescriptor)?.DisplayName ?? plugin.GetType().Name;
                Console.WriteLine($"Initializing plug-in '{name}' ({plugin.PluginGuid})");
                try
                {
                    plugin.Initialize(host);
                }
                catch (Exception e)
                {
                    logging.LogError($"The plug-in '{name}' failed to initialize", "Host", e);
                }

                Print(plugin, population, analytics);

                try
                {
                    plugin.Close();
                    Console.WriteLine($"Closed plug-in '{name}'");
                }
                catch (Exception e)
                {
                    logging.LogError($"The plug-in '{name}' failed to close", "Host", e);
                }
            }
        }

        private static void Print(IPluginFactory plugin, PopulationService population, HostAnalyticsService analytics)
        {
            Console.WriteLine("Controls:");
            population.Controls.ToList().ForEach(c => Console.WriteLine($"  {c.GetType().FullName}"));
            Console.WriteLine("Menu add-ons:");
            population.MenuAddons.ToList().ForEach(a => Console.WriteLine($"  {a.Item1} ({a.Item2})"));
            Console.WriteLine("Workflows:");
            ((plugin as IWorkflowFactory)?.GetWorkflows() ?? new IWorkflow[0]).ToList().ForEach(w => Console.WriteLine($"  {w.Name}"));
            Console.WriteLine("Job engines:");
            population.JobEngines.ToList().ForEach(j => Console.WriteLine($"  {j.GetType().FullName}"));
            Console.WriteLine($"Analytics provider: {analytics.Current?.GetType().FullName ?? "(none)"}");
            Console.WriteLine("Services in AnalyticsServices:");
            ((ServiceLocator)AnalyticsServices.Current).RegisteredTypes.ToList().ForEach(t => Console.WriteLine($"  {t.FullName}"));
        }
    }
}
