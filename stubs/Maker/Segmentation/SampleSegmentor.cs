// Stand-in for the maker's image segmentation (segmentor): not the real product.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using Rendario.Applications.NanoMineral.Database.ParticleReading;

namespace ImageProcessing.SampleSegmentation
{
    /// <summary>Particles: 4-connected pixels brighter than the background threshold, split where erosion
    /// leaves separate cores, at least the minimum size (a disc of that diameter). Grains: k-means clusters of
    /// the grey levels inside a particle, taken as connected regions of at least the minimum grain size.</summary>
    public class SampleSegmentor : ISampleSegmentor
    {
        private const int MaximumGrainClusters = 8;

        public List<Particle> FindParticlesForDrawing(string bseImageFile, ParticleSplitterSettings settings, CancellationToken cancellationToken)
        {
            return FindParticles(GrayImage.Load(bseImageFile), settings, cancellationToken);
        }

        public List<Grain> FindGrainsForDrawing(string bseImageFile, ParticleSplitterSettings particleSettings, GrainSegmentationSettings grainSettings,
            CancellationToken cancellationToken, Action<IList<Grain>> grainsFound)
        {
            var image = GrayImage.Load(bseImageFile);
            var particles = FindParticles(image, particleSettings, cancellationToken);
            var grey = grainSettings.AdvancedSettings.ApplyMedianBlurToImageBeforeSegmentation ? image.MedianBlurred() : image;
            var grains = new List<Grain>();
            foreach (var particle in particles)
            {
                cancellationToken.ThrowIfCancellationRequested();
                var found = FindGrains(particle, grey, grainSettings, grains.Count);
                grains.AddRange(found);
                grainsFound?.Invoke(found);
            }

            return grains;
        }

        private static List<Particle> FindParticles(GrayImage image, ParticleSplitterSettings settings, CancellationToken cancellationToken)
        {
            var foreground = new HashSet<Point>();
            for (var y = 0; y < image.Height; y++)
            {
                for (var x = 0; x < image.Width; x++)
                {
                    if (image[x, y] > settings.BackgroundThreshold)
                    {
                        foreground.Add(new Point(x, y));
                    }
                }
            }

            var minimumPixels = MinimumPixels(settings.MinimumParticleSizeInMicrons, settings.BsePixelSizeInMicrons);
            var particles = new List<Particle>();
            foreach (var component in Components(foreground))
            {
                cancellationToken.ThrowIfCancellationRequested();
                foreach (var piece in Split(component, settings.MlaSplitSettings).Where(p => p.Count >= minimumPixels))
                {
                    particles.Add(new Particle(particles.Count + 1, piece.ToArray(), piece.Select(p => image[p.X, p.Y]).ToArray()));
                }
            }

            return particles;
        }

        private static List<Grain> FindGrains(Particle particle, GrayImage grey, GrainSegmentationSettings settings, int grainsSoFar)
        {
            var pixelArea = settings.BsePixelSizeInMicrons * settings.BsePixelSizeInMicrons;
            var clusterArea = settings.AdvancedSettings.KmeansAverageMicronsPerCluster * settings.AdvancedSettings.KmeansAverageMicronsPerCluster;
            var clusters = clusterArea > 0 ? (int)System.Math.Round(particle.Pixels.Length * pixelArea / clusterArea) : 1;
            var values = particle.Pixels.Select(p => (double)grey[p.X, p.Y]).ToArray();
            var labels = KMeans(values, System.Math.Max(1, System.Math.Min(MaximumGrainClusters, clusters)),
                System.Math.Max(1, settings.AdvancedSettings.KmeansIterationAttempts));

            var minimumPixels = MinimumPixels(settings.MinimumGrainSizeInMicrons, settings.BsePixelSizeInMicrons);
            var grains = new List<Grain>();
            foreach (var cluster in particle.Pixels.Select((p, i) => new { Pixel = p, Label = labels[i] }).GroupBy(p => p.Label))
            {
                foreach (var region in Components(new HashSet<Point>(cluster.Select(c => c.Pixel))).Where(r => r.Count >= minimumPixels))
                {
                    grains.Add(new Grain(grainsSoFar + grains.Count + 1, particle.Id, region.ToArray(), region.Average(p => (double)grey[p.X, p.Y])));
                }
            }

            return grains;
        }

        private static int MinimumPixels(double sizeInMicrons, double pixelSizeInMicrons)
        {
            if (pixelSizeInMicrons <= 0)
            {
                return 1;
            }

            var diameter = sizeInMicrons / pixelSizeInMicrons;
            return System.Math.Max(1, (int)System.Math.Ceiling(System.Math.PI * diameter * diameter / 4));
        }

        private static List<List<Point>> Split(List<Point> particle, MlaSplitSettings settings)
        {
            var pieces = new List<List<Point>> { particle };
            var depth = settings.EDeaggAmount;
            for (var pass = 0; pass < System.Math.Max(1, settings.LoopIterations) && depth > 0; pass++, depth += settings.EStepSize)
            {
                pieces = pieces.SelectMany(p => SplitOnce(p, depth, settings)).ToList();
            }

            return pieces;
        }

        private static IEnumerable<List<Point>> SplitOnce(List<Point> piece, int erosionDepth, MlaSplitSettings settings)
        {
            var inPiece = new HashSet<Point>(piece);
            var eroded = inPiece;
            for (var i = 0; i < erosionDepth; i++)
            {
                var current = eroded;
                eroded = new HashSet<Point>(current.Where(p => Neighbours(p).All(current.Contains)));
            }

            var cores = Components(eroded).Where(c => c.Count >= System.Math.Max(1, settings.FDeaggThresh)).ToList();
            var largest = cores.Count > 0 ? cores.Max(c => c.Count) : 0;
            cores = cores.Where(c => c.Count * 100 >= largest * settings.TDeaggPercent).ToList();
            if (cores.Count < 2)
            {
                return new[] { piece };
            }

            var owner = new Dictionary<Point, int>();
            var queue = new Queue<Point>();
            for (var i = 0; i < cores.Count; i++)
            {
                foreach (var p in cores[i])
                {
                    owner[p] = i;
                    queue.Enqueue(p);
                }
            }

            while (queue.Count > 0)
            {
                var p = queue.Dequeue();
                foreach (var n in Neighbours(p).Where(n => inPiece.Contains(n) && !owner.ContainsKey(n)))
                {
                    owner[n] = owner[p];
                    queue.Enqueue(n);
                }
            }

            return piece.GroupBy(p => owner.TryGetValue(p, out var o) ? o : 0).Select(g => g.ToList());
        }

        private static List<List<Point>> Components(HashSet<Point> pixels)
        {
            var components = new List<List<Point>>();
            var seen = new HashSet<Point>();
            foreach (var start in pixels)
            {
                if (!seen.Add(start))
                {
                    continue;
                }

                var component = new List<Point>();
                var queue = new Queue<Point>();
                queue.Enqueue(start);
                while (queue.Count > 0)
                {
                    var p = queue.Dequeue();
                    component.Add(p);
                    foreach (var n in Neighbours(p).Where(n => pixels.Contains(n) && seen.Add(n)))
                    {
                        queue.Enqueue(n);
                    }
                }

                components.Add(component);
            }

            return components;
        }

        private static IEnumerable<Point> Neighbours(Point p)
        {
            yield return new Point(p.X + 1, p.Y);
            yield return new Point(p.X - 1, p.Y);
            yield return new Point(p.X, p.Y + 1);
            yield return new Point(p.X, p.Y - 1);
        }

        private static int[] KMeans(double[] values, int clusters, int iterations)
        {
            var min = values.Min();
            var max = values.Max();
            var centres = Enumerable.Range(0, clusters).Select(i => min + (max - min) * (i + 0.5) / clusters).ToArray();
            var labels = new int[values.Length];
            for (var iteration = 0; iteration < iterations; iteration++)
            {
                for (var i = 0; i < values.Length; i++)
                {
                    var v = values[i];
                    labels[i] = Enumerable.Range(0, clusters).OrderBy(c => System.Math.Abs(centres[c] - v)).First();
                }

                for (var c = 0; c < clusters; c++)
                {
                    var members = values.Where((v, i) => labels[i] == c).ToList();
                    if (members.Count > 0)
                    {
                        centres[c] = members.Average();
                    }
                }
            }

            return labels;
        }
    }
}
