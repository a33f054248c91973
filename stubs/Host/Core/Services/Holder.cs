// Stand-in for the host application's services (in memory, for an example host and tests): not the real product.
namespace Maps.Plugins.Services.Host
{
    using System.Collections.Generic;
    using Maps.Plugins.Interfaces;

    public class Holder : IHolder
    {
        public Holder(string name, params ISampleAreaDefinition[] sampleAreas)
        {
            Name = name;
            SampleAreaDefinitons = new List<ISampleAreaDefinition>(sampleAreas);
        }

        public string Name { get; }

        public IList<ISampleAreaDefinition> SampleAreaDefinitons { get; }
    }
}
