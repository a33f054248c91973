// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Services.Services.AutomationStateService
{
    /// <summary>
    /// Whether the application runs under test automation.
    /// </summary>
    public interface IAutomationStateService
    {
        bool IsThisAnAutomationRun { get; }
    }
}
