/*
 * Turns a GDI+ Bitmap into a WPF BitmapImage by encoding it as PNG into a memory stream and
 * decoding that stream back.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;

namespace Maps.Analytics.Plugin.Common
{
    public static class BitmapToImageSourceConverter
    {
        public static BitmapImage ConvertBitmapToImageSource(Bitmap image)
        {
            using (var memory = new MemoryStream())
            {
                image.Save(memory, ImageFormat.Png);
                memory.Position = 0;

                var bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = memory;
                // OnLoad reads every pixel during EndInit, so the using block can dispose the
                // stream before the image is returned.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.EndInit();

                return bitmapImage;
            }
        }
    }
}
