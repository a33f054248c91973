// Stand-in for the maker's NanoMineral particle data (a grain of a particle): not the real product.
using System.Drawing;

namespace Rendario.Applications.NanoMineral.Database.ParticleReading
{
    /// <summary>A grain: pixels of like grey level inside one particle.</summary>
    public class Grain
    {
        public Grain(int id, int particleId, Point[] pixels, double meanBse)
        {
            Id = id;
            ParticleId = particleId;
            Pixels = pixels;
            MeanBse = meanBse;
        }

        public int Id { get; }

        public int ParticleId { get; }

        public Point[] Pixels { get; }

        public double MeanBse { get; }
    }
}
