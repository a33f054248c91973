// Stand-in for the host application's services (in memory, for an example host and tests): not the real product.
namespace Maps.Plugins.Services.Host
{
    using System;
    using System.Collections.Generic;
    using Maps.Plugins.Interfaces;
    using Maps.Plugins.Interfaces.Controls;
    using Maps.Plugins.Interfaces.Services;

    /// <summary>
    /// Records the controls, menu add-ons and job engines plug-ins add.
    /// </summary>
    public class PopulationService : IUIPopulationService, IMenuPopulationService, IAddJobEngineService
    {
        public IList<IPluginControl> Controls { get; } = new List<IPluginControl>();

        public IList<Tuple<string, Guid, Func<Guid, object>>> MenuAddons { get; } = new List<Tuple<string, Guid, Func<Guid, object>>>();

        public IList<IJobEngine> JobEngines { get; } = new List<IJobEngine>();

        public void AddControl(IPluginControl control)
        {
            Controls.Add(control);
        }

        public void RegisterMenuAddon(string menuName, Guid pluginGuid, Func<Guid, object> addonFactory)
        {
            MenuAddons.Add(Tuple.Create(menuName, pluginGuid, addonFactory));
        }

        public void AddJobEngine(IJobEngine jobEngine)
        {
            JobEngines.Add(jobEngine);
        }
    }
}
