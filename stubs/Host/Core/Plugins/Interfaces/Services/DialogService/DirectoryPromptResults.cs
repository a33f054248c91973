// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces.Services.DialogService
{
    using Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.MessageDialog;

    public class DirectoryPromptResults
    {
        public DirectoryPromptResults(Result result, string selectedPath)
        {
            Result = result;
            SelectedPath = selectedPath;
        }

        public Result Result { get; }

        public string SelectedPath { get; }
    }
}
