using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Maps.Analytics.Plugin.Services.FdiDiscoveryService.FdiDefinitionModel;
using Maps.Analytics.Plugin.Properties;

namespace Maps.Analytics.Plugin.Services.FdiDiscoveryService
{
    /// <summary>
    /// Keeps a list of provider definitions read from *.fdi.xml files in the shared folder and
    /// rebuilds it whenever a matching file is written.
    /// </summary>
    public class FdiDiscoveryService : IFdiDiscoveryService, IDisposable
    {
        public IEnumerable<FdiDefinition> AvailableFdiProviders => availableFdiProviders;
        public event EventHandler AvailableFdiProvidersChanged;

        //it's fixed, for now
        private readonly string programDataPath = "C:\\ProgramData\\Northwind\\FdiProviders\\";

        private List<FdiDefinition> availableFdiProviders = new List<FdiDefinition>();
        private FileSystemWatcher watcher = new FileSystemWatcher();
        private string exeAssemblyDirectoryPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        public FdiDiscoveryService()
        {
            SetupService();
        }

        private void SetupService()
        {
            // The watcher needs an existing path, so the folder is created before it is assigned.
            if (!Directory.Exists(programDataPath))
            {
                Directory.CreateDirectory(programDataPath);
            }

            // The watcher starts before the first scan, so a file written during the scan still
            // triggers a refresh.
            WatchForNewProviders();
            RefreshAvailableFdiProviders();
        }

        private void WatchForNewProviders()
        {
            watcher.Path = programDataPath;
            // Only LastWrite is watched; deleting or renaming a file does not trigger a refresh.
            watcher.NotifyFilter = NotifyFilters.LastWrite;
            watcher.Filter = "*.fdi.xml";
            watcher.Changed += ProgramDataDirectoryChanged;
            watcher.EnableRaisingEvents = true;
        }

        private void ProgramDataDirectoryChanged(object sender, FileSystemEventArgs fileSystemEventArgs)
        {
            try
            {
                // Events are paused during the refresh so overlapping writes do not rerun it; the
                // finally block turns them back on even if the refresh throws.
                watcher.EnableRaisingEvents = false;

                Log.Info("Fdi providers folder changed");
                RefreshAvailableFdiProviders();
            }
            finally
            {
                watcher.EnableRaisingEvents = true;
            }
        }

        /// <summary>
        /// Runs on the watcher's thread after construction. The new list is built apart and then
        /// swapped in whole, so callers enumerating AvailableFdiProviders keep the list they got.
        /// </summary>
        private void RefreshAvailableFdiProviders()
        {
            Log.Info("Refreshing available fdi providers");
            var foundXmls = new List<string>();
            foundXmls.AddRange(Directory.EnumerateFiles(programDataPath, "*.fdi.xml"));

            Log.Info($"Found {foundXmls.Count} xml definitions: {string.Join(" ", foundXmls)}");

            // Built from scratch, so a definition whose file is gone drops out of the list.
            var foundFdiProviders = new List<FdiDefinition>();
            foreach (var foundXml in foundXmls)
            {
                AddFoundFdiDefinition(foundXml, foundFdiProviders);
            }

            availableFdiProviders = FilterFdiDefinitions(foundFdiProviders);
            AvailableFdiProvidersChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// An unreadable file still appears, as an entry marked invalid, so users can see it
        /// failed; a root element not named Fdi is skipped with no entry.
        /// </summary>
        private void AddFoundFdiDefinition(string foundXml, List<FdiDefinition> fdiDefinitions)
        {
            try
            {
                var element = XElement.Load(foundXml);
                if (element.Name.LocalName == "Fdi")
                {
                    var fdi = new FdiDefinition
                    {
                        Name = element.Attribute("name")?.Value,
                        Id = element.Attribute("id")?.Value,
                        Version = element.Attribute("version")?.Value,
                        FdiPath = element.Attribute("fdiPath")?.Value,

                        XmlPath = foundXml
                    };

                    //don't expose Bruker EVO UI, since this is what we run
                    if (fdi.Name != "Bruker") fdiDefinitions.Add(fdi);
                }
            }
            catch (Exception)
            {
                Log.Info($"Failed to add fdi provider from {foundXml}");
                fdiDefinitions.Add(new FdiDefinition()
                    {Name = "Unreadable definition", XmlPath = foundXml, IsValid = false});
            }
        }

        /// <summary>
        /// Keeps one definition per Id. When several share an Id, the one whose FDI sits in this
        /// assembly's folder wins; otherwise the first in enumeration order is kept. Unreadable
        /// entries have a null Id and so fall into one group.
        /// </summary>
        private List<FdiDefinition> FilterFdiDefinitions(List<FdiDefinition> fdiDefinitions)
        {
            //Explicit way we identify Maps as the process that registers the XMLs in program data folder
            return fdiDefinitions.GroupBy(p => p.Id).Select(g =>
            {
                if (g.Count() > 1)
                {
                    var preferredFdi = g.FirstOrDefault(i => Path.GetDirectoryName(i.FdiPath) == exeAssemblyDirectoryPath);
                    if (preferredFdi != null)
                    {
                        Log.Info($"Added valid provider from {preferredFdi.XmlPath}");
                        return preferredFdi;
                    }
                }

                return g.FirstOrDefault();
            }).ToList();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                watcher?.Dispose();
            }
        }

        /// <summary>
        /// The finalizer passes false, so the watcher is left alone there and is released only
        /// through Dispose.
        /// </summary>
        ~FdiDiscoveryService()
        {
            Dispose(false);
        }
    }
}
