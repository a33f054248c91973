// Stand-in for the maker's grain drawing: not the real product.
using System.Collections.Generic;
using System.Drawing;
using Rendario.Applications.NanoMineral.Database.ParticleReading;

namespace Perseus.ImageProcessing.ParticleProcessing.Drawing
{
    public static class GrainDrawer
    {
        /// <summary>Draws each grain in its own colour on black, boundaries in white if asked.</summary>
        public static Bitmap DrawGrains(IEnumerable<Grain> grains, Size size, bool drawBoundaries)
        {
            var canvas = new ShapeCanvas(size);
            foreach (var grain in grains)
            {
                foreach (var pixel in grain.Pixels)
                {
                    canvas.Set(pixel, grain.Id, ShapeCanvas.ColourFor(grain.Id));
                }
            }

            return canvas.ToBitmap(drawBoundaries ? Color.White : (Color?)null);
        }
    }
}
