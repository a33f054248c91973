// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces.Services.DialogService
{
    using Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.MessageDialog;

    public class FilePromptResults
    {
        public FilePromptResults(Result result, string selectedFilename)
        {
            Result = result;
            SelectedFilename = selectedFilename;
        }

        public Result Result { get; }

        public string SelectedFilename { get; }
    }
}
