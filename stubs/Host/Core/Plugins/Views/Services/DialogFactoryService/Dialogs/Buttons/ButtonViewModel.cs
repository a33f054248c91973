// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Views.Services.DialogFactoryService.Dialogs.Buttons
{
    using System.Windows.Input;

    /// <summary>
    /// A dialog button: its text, automation id and command.
    /// </summary>
    public class ButtonViewModel
    {
        public ButtonViewModel(ICommand command)
        {
            Command = command;
        }

        public ICommand Command { get; }

        public string Text { get; set; }

        public string AutomationId { get; set; }
    }
}
