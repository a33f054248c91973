/*
 * Wraps one Velox image result as the plugin's IImageResult. Extra files are copied into
 * ResultFiles once, at construction. The path and channel id pass straight through, while
 * AcquisitionParameters and Metadata build new objects on every read.
 */
using System;
using System.Collections.Generic;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset;
using VeloxResults = Maps.Analytics.Velox.Interface.Dataset.Results;

namespace Maps.Analytics.Plugin.PublicServices.AnalyticsProvider.Dataset
{
    public class VeloxImageResult : IImageResult
    {
        private readonly VeloxResults.IImageResult imageResult;

        public List<IResultFile> ResultFiles { get; } = new List<IResultFile>();

        public VeloxImageResult(VeloxResults.IImageResult imageResult)
        {
            this.imageResult = imageResult;

            foreach (var file in imageResult.ExtraFiles)
            {
                ResultFiles.Add(new AnalyticsResultFile {File = file.File, Name = file.Name});
            }
        }

        public string Path => imageResult.ImagePath;
        public Guid ChannelId => imageResult.ChannelId;

        /// <summary>
        /// A new copy is built on each read, so changes made to it do not reach the wrapped result.
        /// </summary>
        public AcquisitionParameters AcquisitionParameters => new AcquisitionParameters
        {
            X = imageResult.AcquisitionParameters.X,
            Y = imageResult.AcquisitionParameters.Y,
            Z = imageResult.AcquisitionParameters.Z,
        };

        public Dictionary<string, string> Metadata
        {
            get
            {
                var dictionary = new Dictionary<string, string>();

                foreach (var kvp in imageResult.Metadata)
                {
                    // Each read builds a new dictionary; values are converted with ToString, and
                    // null values stay null.
                    dictionary.Add(kvp.Key, kvp.Value?.ToString());
                }
                return dictionary;
            }
        }
    }
}
