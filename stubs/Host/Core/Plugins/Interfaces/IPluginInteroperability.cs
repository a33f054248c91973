// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// How a plug-in relates to others: which must be initialised first, which it needs.
    /// </summary>
    public interface IPluginInteroperability
    {
        IList<Guid> InitializationDependencies { get; }

        IList<Guid> PluginDependencies { get; }
    }
}
