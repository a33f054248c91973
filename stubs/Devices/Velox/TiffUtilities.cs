// Stand-in for the Velox analytics library: not the real product.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Maps.Analytics.Velox
{
    /// <summary>
    /// The Velox tags of a TIFF are the private tags (number 32768 and up) of its first image
    /// directory. Classic TIFF only; both files must have the same byte order.
    /// </summary>
    public static class TiffUtilities
    {
        private const int FirstPrivateTag = 32768;
        private static readonly int[] TypeSizes = { 0, 1, 1, 2, 4, 8, 1, 1, 2, 4, 8, 4, 8 };

        public static bool AreTiffTagsAvailable(string sourceImagePath)
        {
            try
            {
                var bytes = File.ReadAllBytes(sourceImagePath);
                return ReadEntries(bytes, out _).Any(e => e.Tag >= FirstPrivateTag);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is InvalidDataException || ex is ArgumentException)
            {
                return false;
            }
        }

        /// <summary>Adds the source's Velox tags to the target's first directory (replacing the same tags); false if there are none.</summary>
        public static bool CopyVeloxTiffTags(string sourceImagePath, string targetImagePath)
        {
            try
            {
                var source = File.ReadAllBytes(sourceImagePath);
                var tags = ReadEntries(source, out _).Where(e => e.Tag >= FirstPrivateTag).ToList();
                var target = File.ReadAllBytes(targetImagePath);
                var entries = ReadEntries(target, out var next).Where(e => tags.All(t => t.Tag != e.Tag)).ToList();
                if (tags.Count == 0 || source[0] != target[0])
                {
                    return false;
                }

                var little = target[0] == (byte)'I';
                var output = new List<byte>(target);
                foreach (var tag in tags.Where(t => t.Data.Length > 4))
                {
                    output.AddRange(new byte[output.Count % 2]);
                    tag.Value = (uint)output.Count;
                    output.AddRange(tag.Data);
                }

                output.AddRange(new byte[output.Count % 2]);
                var directory = (uint)output.Count;
                entries = entries.Concat(tags).OrderBy(e => e.Tag).ToList();
                output.AddRange(Number(entries.Count, 2, little));
                foreach (var entry in entries)
                {
                    output.AddRange(Number(entry.Tag, 2, little));
                    output.AddRange(Number(entry.Type, 2, little));
                    output.AddRange(Number(entry.Count, 4, little));
                    output.AddRange(entry.Data.Length <= 4 ? entry.Data.Concat(new byte[4 - entry.Data.Length]) : Number(entry.Value, 4, little));
                }

                output.AddRange(Number(next, 4, little));
                var bytes = output.ToArray();
                Array.Copy(Number(directory, 4, little), 0, bytes, 4, 4);
                File.WriteAllBytes(targetImagePath, bytes);
                return true;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is InvalidDataException || ex is ArgumentException)
            {
                return false;
            }
        }

        private static List<Entry> ReadEntries(byte[] bytes, out uint nextDirectory)
        {
            if (bytes.Length < 8 || !(bytes[0] == 'I' && bytes[1] == 'I' || bytes[0] == 'M' && bytes[1] == 'M') || Read(bytes, 2, 2) != 42)
            {
                throw new InvalidDataException("Not a classic TIFF file.");
            }

            var directory = (int)Read(bytes, 4, 4);
            var count = (int)Read(bytes, directory, 2);
            var entries = new List<Entry>();
            for (var i = 0; i < count; i++)
            {
                var at = directory + 2 + (i * 12);
                var entry = new Entry { Tag = Read(bytes, at, 2), Type = Read(bytes, at + 2, 2), Count = Read(bytes, at + 4, 4), Value = Read(bytes, at + 8, 4) };
                var size = (int)entry.Count * (entry.Type < TypeSizes.Length ? TypeSizes[entry.Type] : 1);
                entry.Data = new byte[size];
                Array.Copy(bytes, size <= 4 ? at + 8 : (int)entry.Value, entry.Data, 0, size);
                entries.Add(entry);
            }

            nextDirectory = Read(bytes, directory + 2 + (count * 12), 4);
            return entries;
        }

        private static uint Read(byte[] bytes, int at, int length)
        {
            if (at < 0 || at + length > bytes.Length)
            {
                throw new InvalidDataException("TIFF offset out of range.");
            }

            uint value = 0;
            for (var i = 0; i < length; i++)
            {
                var b = bytes[0] == 'I' ? bytes[at + length - 1 - i] : bytes[at + i];
                value = (value << 8) | b;
            }

            return value;
        }

        private static byte[] Number(long value, int length, bool little)
        {
            var bytes = new byte[length];
            for (var i = 0; i < length; i++)
            {
                bytes[little ? i : length - 1 - i] = (byte)(value >> (8 * i));
            }

            return bytes;
        }

        private class Entry
        {
            public uint Tag;
            public uint Type;
            public uint Count;
            public uint Value;
            public byte[] Data;
        }
    }
}
