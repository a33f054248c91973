// Stand-in for the maker's particle drawing: not the real product.
using System.Collections.Generic;
using System.Drawing;
using Rendario.Applications.NanoMineral.Database.ParticleReading;

namespace Perseus.ImageProcessing.ParticleProcessing.Drawing
{
    public static class ParticleDrawer
    {
        /// <summary>Draws the particles on black: in their BSE grey (or one colour each), boundaries in red if asked.</summary>
        public static Bitmap DrawAllParticlesBseToBitmap(IEnumerable<Particle> particles, Size size, bool drawBoundaries, bool useBseValues)
        {
            var canvas = new ShapeCanvas(size);
            foreach (var particle in particles)
            {
                for (var i = 0; i < particle.Pixels.Length; i++)
                {
                    var grey = particle.BseValues[i];
                    canvas.Set(particle.Pixels[i], particle.Id, useBseValues ? Color.FromArgb(grey, grey, grey) : ShapeCanvas.ColourFor(particle.Id));
                }
            }

            return canvas.ToBitmap(drawBoundaries ? Color.Red : (Color?)null);
        }
    }
}
