// Stand-in for the maker's NanoMineral particle data (a particle found in a BSE image): not the real product.
using System.Drawing;

namespace Rendario.Applications.NanoMineral.Database.ParticleReading
{
    /// <summary>A particle: its pixels in the BSE image and their BSE grey values.</summary>
    public class Particle
    {
        public Particle(int id, Point[] pixels, byte[] bseValues)
        {
            Id = id;
            Pixels = pixels;
            BseValues = bseValues;
        }

        public int Id { get; }

        public Point[] Pixels { get; }

        public byte[] BseValues { get; }
    }
}
