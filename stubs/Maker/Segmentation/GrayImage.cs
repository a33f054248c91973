// Stand-in for the maker's image segmentation (grey image read from a file): not the real product.
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace ImageProcessing.SampleSegmentation
{
    /// <summary>An 8-bit grey image (the blue channel of the file's pixels).</summary>
    internal class GrayImage
    {
        private GrayImage(int width, int height, byte[] values)
        {
            Width = width;
            Height = height;
            Values = values;
        }

        public int Width { get; }

        public int Height { get; }

        public byte[] Values { get; }

        public byte this[int x, int y] => Values[y * Width + x];

        public static GrayImage Load(string file)
        {
            using (var source = new Bitmap(file))
            using (var bitmap = source.Clone(new Rectangle(0, 0, source.Width, source.Height), PixelFormat.Format32bppArgb))
            {
                var data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                var pixels = new int[bitmap.Width * bitmap.Height];
                for (var y = 0; y < bitmap.Height; y++)
                {
                    Marshal.Copy(data.Scan0 + y * data.Stride, pixels, y * bitmap.Width, bitmap.Width);
                }

                bitmap.UnlockBits(data);
                var values = new byte[pixels.Length];
                for (var i = 0; i < pixels.Length; i++)
                {
                    values[i] = (byte)(pixels[i] & 0xFF);
                }

                return new GrayImage(bitmap.Width, bitmap.Height, values);
            }
        }

        /// <summary>A copy with each pixel replaced by the median of its 3x3 neighbourhood.</summary>
        public GrayImage MedianBlurred()
        {
            var result = new byte[Values.Length];
            var window = new byte[9];
            for (var y = 0; y < Height; y++)
            {
                for (var x = 0; x < Width; x++)
                {
                    var n = 0;
                    for (var dy = -1; dy <= 1; dy++)
                    {
                        for (var dx = -1; dx <= 1; dx++)
                        {
                            var xx = x + dx;
                            var yy = y + dy;
                            if (xx >= 0 && yy >= 0 && xx < Width && yy < Height)
                            {
                                window[n++] = this[xx, yy];
                            }
                        }
                    }

                    System.Array.Sort(window, 0, n);
                    result[y * Width + x] = window[n / 2];
                }
            }

            return new GrayImage(Width, Height, result);
        }
    }
}
