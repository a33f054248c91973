// Stand-in for the maker's image segmentation (segmentor): not the real product.
using System;
using System.Collections.Generic;
using System.Threading;
using Rendario.Applications.NanoMineral.Database.ParticleReading;

namespace ImageProcessing.SampleSegmentation
{
    public interface ISampleSegmentor
    {
        List<Particle> FindParticlesForDrawing(string bseImageFile, ParticleSplitterSettings settings, CancellationToken cancellationToken);

        /// <summary>The grains of all particles; <paramref name="grainsFound"/> gets each particle's grains as found.</summary>
        List<Grain> FindGrainsForDrawing(string bseImageFile, ParticleSplitterSettings particleSettings, GrainSegmentationSettings grainSettings,
            CancellationToken cancellationToken, Action<IList<Grain>> grainsFound);
    }
}
