// Stand-in for the maker's image segmentation (settings file): not the real product.
using System.IO;
using System.Runtime.Serialization;
using System.Xml;

namespace ImageProcessing.SampleSegmentation
{
    /// <summary>Saves and loads <see cref="SampleSegmentationSettings"/> as XML.</summary>
    public class SampleSegmentationSettingsFileHandler
    {
        private static readonly DataContractSerializer Serializer = new DataContractSerializer(typeof(SampleSegmentationSettings));

        public void WriteToFile(SampleSegmentationSettings settings, string filePath)
        {
            using (var writer = XmlWriter.Create(filePath, new XmlWriterSettings { Indent = true }))
            {
                Serializer.WriteObject(writer, settings);
            }
        }

        public SampleSegmentationSettings ReadFromFile(string filePath)
        {
            using (var stream = File.OpenRead(filePath))
            {
                return (SampleSegmentationSettings)Serializer.ReadObject(stream);
            }
        }
    }
}
