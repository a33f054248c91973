// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Common.Pyramid
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using Fei.Applications.Perseus.Base.Types;

    /// <summary>
    /// Reads the definition of a stitched image pyramid. The stand-in host writes it as
    /// "pyramid.def" in the pyramid folder, one "key=value" a line (invariant culture):
    /// ImageWidth, ImageHeight, TileWidth, TileHeight (pixels), PixelWidth, PixelHeight (metres).
    /// </summary>
    public static class ImagePyramid
    {
        public const string DefinitionFileName = "pyramid.def";

        /// <summary>
        /// Reads the definition file of the pyramid at the path (its folder or the file itself).
        /// </summary>
        public static PyramidParameters ReadDefinitionFile(string pyramidPath)
        {
            var file = Directory.Exists(pyramidPath) ? Path.Combine(pyramidPath, DefinitionFileName) : pyramidPath;
            var values = File.ReadAllLines(file)
                             .Select(l => l.Split(new[] { '=' }, 2))
                             .Where(p => p.Length == 2)
                             .ToDictionary(p => p[0].Trim(), p => p[1].Trim(), StringComparer.OrdinalIgnoreCase);

            var imageSize = new Size(ReadInt(values, "ImageWidth"), ReadInt(values, "ImageHeight"));
            var tileSize = new Size(ReadInt(values, "TileWidth"), ReadInt(values, "TileHeight"));
            var pixelWidth = ReadDouble(values, "PixelWidth");
            var pixelHeight = ReadDouble(values, "PixelHeight");

            return new PyramidParameters
            {
                ImageSize = imageSize,
                TileSize = tileSize,
                PixelSize = new LengthSize(Length.FromMeters(pixelWidth), Length.FromMeters(pixelHeight)),
                PhysicalSize = new LengthSize(Length.FromMeters(pixelWidth * imageSize.Width), Length.FromMeters(pixelHeight * imageSize.Height))
            };
        }

        private static int ReadInt(IDictionary<string, string> values, string key)
        {
            return int.Parse(Read(values, key), CultureInfo.InvariantCulture);
        }

        private static double ReadDouble(IDictionary<string, string> values, string key)
        {
            return double.Parse(Read(values, key), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        private static string Read(IDictionary<string, string> values, string key)
        {
            if (!values.TryGetValue(key, out var value))
            {
                throw new InvalidDataException($"The pyramid definition has no '{key}'.");
            }

            return value;
        }

        /// <summary>
        /// Sizes of a stitched pyramid's full-resolution level.
        /// </summary>
        public class PyramidParameters
        {
            public Size ImageSize { get; set; }

            public Size TileSize { get; set; }

            /// <summary>
            /// Size of one pixel.
            /// </summary>
            public LengthSize PixelSize { get; set; }

            /// <summary>
            /// Size of the whole image.
            /// </summary>
            public LengthSize PhysicalSize { get; set; }
        }

        /// <summary>
        /// A width and a height as lengths.
        /// </summary>
        public class LengthSize
        {
            public LengthSize(Length width, Length height)
            {
                Width = width;
                Height = height;
            }

            public Length Width { get; }

            public Length Height { get; }
        }
    }
}
