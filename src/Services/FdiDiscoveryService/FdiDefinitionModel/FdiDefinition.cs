/*
 * Settable data for one FDI provider entry: descriptive attributes, provider and XML paths, and a
 * validity flag that starts true.
 */
namespace Maps.Analytics.Plugin.Services.FdiDiscoveryService.FdiDefinitionModel
{
    public class FdiDefinition
    {
        public string Name { get; set; }
        public string Version { get; set; }
        public string Id { get; set; }
        public string FdiPath { get; set; }

        public string XmlPath { get; set; }
        public bool IsValid { get; set; } = true; 
    }
}
