// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces
{
    using System.Collections.Generic;

    /// <summary>
    /// A sample holder and its sample areas.
    /// </summary>
    public interface IHolder
    {
        string Name { get; }

        IList<ISampleAreaDefinition> SampleAreaDefinitons { get; }
    }
}
