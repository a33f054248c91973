// Stand-in for OpenCvSharp.Extensions (Mat to System.Drawing.Bitmap), handing on to OpenCvSharp4: not the real product.
using System.Drawing;
using System.IO;

namespace OpenCvSharp.Extensions
{
    public static class BitmapConverter
    {
        /// <summary>
        /// Encodes the image as BMP with OpenCV and decodes it with GDI+.
        /// </summary>
        public static Bitmap ToBitmap(this Mat mat)
        {
            Cv2.ImEncode(".bmp", mat, out var buffer);
            // GDI+ reads from the stream for the bitmap's lifetime, so it stays open.
            return new Bitmap(new MemoryStream(buffer));
        }
    }
}
