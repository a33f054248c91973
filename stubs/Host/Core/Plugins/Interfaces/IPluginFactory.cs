// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces
{
    using System;

    /// <summary>
    /// The entry point of a plug-in (exported through MEF); the host calls Initialize once with
    /// its service locator, and Close at shut-down.
    /// </summary>
    public interface IPluginFactory
    {
        Guid PluginGuid { get; }

        void Initialize(IServiceLocator serviceLocator);

        void Close();
    }
}
