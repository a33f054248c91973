// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.ViewModels
{
    /// <summary>
    /// A named image file shown by AdjustableSingleImageViewModel.
    /// </summary>
    public class AdjustableSingleImage
    {
        public AdjustableSingleImage(string name, string imagePath)
        {
            Name = name;
            ImagePath = imagePath;
        }

        public string Name { get; }

        public string ImagePath { get; }
    }
}
