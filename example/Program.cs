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
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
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
            // The director is handed the population service's JobEngines, which is the same
            // collection Print later lists.
            var jobDirector = new JobDirector(population.JobEngines);

            // The host's container: the locator handed to Initialize and the one MapsServices reaches.
            var host = new ServiceContainer();
            // Every host service goes into one container. The plug-in can reach them through the
            // locator passed to Initialize or through MapsServices.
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

            // This is set before the plug-in is composed and initialized, so MapsServices already
            // returns this container while either runs.
            MapsServices.SetLocationProvider(() => host);

            // The plug-in assembly is loaded by name, so it has to be resolvable from the host's
            // probing path.
            var catalog = PluginCatalog(Assembly.Load("Maps.Analytics.Plugin"));
            // Composition creates every IPluginFactory export here. If there are none, Main prints
            // only the data folder.
            var plugins = new CompositionContainer(catalog).GetExportedValues<IPluginFactory>().ToList();
            foreach (var plugin in plugins)
            {
                var name = (plugin as IPluginDescriptor)?.DisplayName ?? plugin.GetType().Name;
                Console.WriteLine($"Initializing plug-in '{name}' ({plugin.PluginGuid})");
                // A failed Initialize is logged and the loop goes on. Whatever the plug-in
                // registered before throwing is still printed, and Close is still called.
                try
                {
                    plugin.Initialize(host);
                }
                catch (Exception e)
                {
                    logging.LogError($"The plug-in '{name}' failed to initialize", "Host", e);
                }

                // Population and analytics are shared and never reset, so a later plug-in's
                // listing also shows what earlier plug-ins registered.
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

        /// <summary>
        /// The plug-in assembly's catalog. Under Mono (no PresentationCore/PresentationFramework) some of
        /// its types do not load or cannot be inspected, so an AssemblyCatalog fails as a whole: the
        /// catalog then holds the types MEF can inspect.
        /// </summary>
        private static ComposablePartCatalog PluginCatalog(Assembly assembly)
        {
            var catalog = new AssemblyCatalog(assembly);
            try
            {
                // Enumerating the parts forces MEF to load the assembly's types, so a
                // ReflectionTypeLoadException surfaces here rather than during composition.
                catalog.Parts.ToList();
                return catalog;
            }
            catch (ReflectionTypeLoadException e)
            {
                // Types that failed to load appear as null in e.Types. They are dropped, along
                // with types whose exports cannot be read.
                var inspected = e.Types.Where(t => t != null && Inspectable(t)).ToList();
                // For example, 6 unreadable types out of 40 prints "6 of the plug-in's 40 types
                // cannot be inspected".
                Console.WriteLine($"{e.Types.Length - inspected.Count} of the plug-in's {e.Types.Length} types cannot be inspected ({e.LoaderExceptions.First().Message})");
                return new TypeCatalog(inspected);
            }
        }

        private static bool Inspectable(Type type)
        {
            try
            {
                // Reading the export definitions makes MEF resolve the attribute and member types.
                // Only a missing file or a type-load failure marks a type as uninspectable; any
                // other exception propagates.
                new TypeCatalog(type).Parts.SelectMany(p => p.ExportDefinitions).ToList();
                return true;
            }
            catch (Exception e) when (e is FileNotFoundException || e is TypeLoadException)
            {
                return false;
            }
        }

        private static void Print(IPluginFactory plugin, PopulationService population, HostAnalyticsService analytics)
        {
            List("Controls", population.Controls.Select(c => c.GetType().FullName));
            List("Menu add-ons", population.MenuAddons.Select(a => $"{a.Item1} ({a.Item2})"));
            // Only a plug-in that is also a workflow factory contributes workflows; for any other,
            // this section prints "(none)".
            List("Workflows", ((plugin as IWorkflowFactory)?.GetWorkflows() ?? new List<IWorkflow>()).Select(w => w.Name));
            List("Job engines", population.JobEngines.Select(j => j.GetType().FullName));
            // When no provider is current, the list is empty and prints as "(none)".
            List("Analytics provider", new[] { analytics.Current?.GetType().FullName }.Where(p => p != null));
            // The cast requires AnalyticsServices.Current to be a ServiceLocator; anything else
            // throws here.
            List("Services in AnalyticsServices", ((ServiceLocator)AnalyticsServices.Current).RegisteredTypes.Select(t => t.FullName));
        }

        private static void List(string title, IEnumerable<string> items)
        {
            var list = items.ToList();
            // An empty list is printed on the title line, as "Controls: (none)".
            Console.WriteLine($"{title}:{(list.Count == 0 ? " (none)" : "")}");
            list.ForEach(item => Console.WriteLine($"  {item}"));
        }
    }
}
