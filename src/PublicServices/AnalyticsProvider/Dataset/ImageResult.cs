/*
 * Adapts an Fdi image result to the plugin's IImageResult interface. The constructor wraps each
 * extra file in an AnalyticsResultFile once. Path and ChannelId pass straight through, while
 * AcquisitionParameters and Metadata build new objects on every read.
 */
using System.Collections.Generic;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset;

namespace Maps.Analytics.Plugin.PublicServices.AnalyticsProvider.Dataset
{
    public class ImageResult : IImageResult
    {
        private readonly Fdi.Interface.Dataset.Results.IImageResult imageResult;

        public ImageResult(Fdi.Interface.Dataset.Results.IImageResult imageResult)
        {
            this.imageResult = imageResult;

            // ExtraFiles is copied at construction time, so files added to the source afterwards
            // do not appear in ResultFiles.
            foreach (Fdi.Interface.Dataset.Results.IResultFile resultFile in imageResult.ExtraFiles)
            {
                ResultFiles.Add(new AnalyticsResultFile(resultFile));
            }
        }

        /// <summary>
        /// The property initializer runs before the constructor body, so the list already exists
        /// when the loop adds to it.
        /// </summary>
        public List<IResultFile> ResultFiles { get; } = new List<IResultFile>();

        public string Path => imageResult.ImagePath;

        public System.Guid ChannelId => imageResult.ChannelId;

        /// <summary>
        /// Each read returns a new instance that copies only X, Y and Z.
        /// </summary>
        public AcquisitionParameters AcquisitionParameters => new AcquisitionParameters
        {
            X = imageResult.AcquisitionParameters.X,
            Y = imageResult.AcquisitionParameters.Y,
            Z = imageResult.AcquisitionParameters.Z,
        };

        public Dictionary<string, string> Metadata {
            get
            {
                Dictionary<string, string> metadataWithStringValues = new Dictionary<string, string>();

                // The cast throws InvalidCastException unless Metadata's runtime type is
                // Dictionary<string, object>. Values are turned into strings, so {"Gain": 3}
                // becomes {"Gain": "3"} and a null value stays null.
                foreach (KeyValuePair<string, object> metadata in (Dictionary<string, object>)imageResult.Metadata)
                {
                    metadataWithStringValues.Add(metadata.Key, metadata.Value?.ToString());
                }

                return metadataWithStringValues;
            }
        }
    }
}
