// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces.Services
{
    using System;

    public class ProjectEventArgs : EventArgs
    {
        public ProjectEventArgs(string projectPath)
        {
            ProjectPath = projectPath;
        }

        public string ProjectPath { get; }
    }
}
