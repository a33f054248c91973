// Stand-in for the host application's services (in memory, for an example host and tests): not the real product.
namespace Maps.Plugins.Services.Host
{
    using System;
    using Maps.Plugins.Interfaces.Services;
    using Maps.Plugins.Services.Services.AutomationStateService;

    /// <summary>
    /// The application's project life cycle: OpenProject and SaveProject raise its events.
    /// </summary>
    public class ApplicationService : IApplicationService, IProjectManagerService, IAutomationStateService
    {
        public event EventHandler CurrentProjectChanging;

        public event EventHandler CurrentProjectChanged;

        public event EventHandler CurrentProjectWillBeSaved;

        public event EventHandler<ProjectEventArgs> CurrentProjectPostChanged;

        public string CurrentProjectPath { get; private set; }

        public bool IsThisAnAutomationRun { get; set; }

        public void OpenProject(string projectPath)
        {
            CurrentProjectChanging?.Invoke(this, EventArgs.Empty);
            CurrentProjectPath = projectPath;
            CurrentProjectChanged?.Invoke(this, EventArgs.Empty);
            CurrentProjectPostChanged?.Invoke(this, new ProjectEventArgs(projectPath));
        }

        public void SaveProject()
        {
            CurrentProjectWillBeSaved?.Invoke(this, EventArgs.Empty);
        }
    }
}
