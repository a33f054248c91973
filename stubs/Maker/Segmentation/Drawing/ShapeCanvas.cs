// Stand-in for the maker's particle drawing (pixel canvas of labelled shapes): not the real product.
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Perseus.ImageProcessing.ParticleProcessing.Drawing
{
    /// <summary>Pixels with the id of the shape they belong to; becomes a 32-bit bitmap.</summary>
    internal class ShapeCanvas
    {
        private readonly Size size;
        private readonly int[] argb;
        private readonly int[] shapeIds;

        public ShapeCanvas(Size size)
        {
            this.size = size;
            argb = new int[size.Width * size.Height];
            shapeIds = new int[argb.Length];
            for (var i = 0; i < argb.Length; i++)
            {
                argb[i] = Color.Black.ToArgb();
            }
        }

        public static Color ColourFor(int id)
        {
            return Color.FromArgb(55 + id * 97 % 200, 55 + id * 57 % 200, 55 + id * 31 % 200);
        }

        public void Set(Point pixel, int shapeId, Color colour)
        {
            if (pixel.X >= 0 && pixel.Y >= 0 && pixel.X < size.Width && pixel.Y < size.Height)
            {
                argb[pixel.Y * size.Width + pixel.X] = colour.ToArgb();
                shapeIds[pixel.Y * size.Width + pixel.X] = shapeId;
            }
        }

        public Bitmap ToBitmap(Color? boundaryColour)
        {
            var pixels = (int[])argb.Clone();
            if (boundaryColour.HasValue)
            {
                for (var y = 0; y < size.Height; y++)
                {
                    for (var x = 0; x < size.Width; x++)
                    {
                        var id = shapeIds[y * size.Width + x];
                        if (id != 0 && (Id(x - 1, y) != id || Id(x + 1, y) != id || Id(x, y - 1) != id || Id(x, y + 1) != id))
                        {
                            pixels[y * size.Width + x] = boundaryColour.Value.ToArgb();
                        }
                    }
                }
            }

            var bitmap = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppArgb);
            var data = bitmap.LockBits(new Rectangle(Point.Empty, size), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            for (var y = 0; y < size.Height; y++)
            {
                Marshal.Copy(pixels, y * size.Width, data.Scan0 + y * data.Stride, size.Width);
            }

            bitmap.UnlockBits(data);
            return bitmap;
        }

        private int Id(int x, int y)
        {
            return x < 0 || y < 0 || x >= size.Width || y >= size.Height ? 0 : shapeIds[y * size.Width + x];
        }
    }
}
