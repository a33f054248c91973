/*
 * Adapts an FDI image result to the analytics result interface. Extra files are copied into
 * ResultFiles once, at construction. Path, ChannelId, acquisition position and metadata are read
 * from the wrapped result on each access.
 */
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset;
using System;
using System.Collections.Generic;

namespace Maps.Analytics.Plugin.PublicServices.AnalyticsProvider.Dataset
{
    /// <summary>
    /// Analytics wrapper for FDI dataset Image Results
    /// </summary>
    public class FdiImageResult : IImageResult
    {
        private readonly Fdi.Interface.Dataset.Results.IImageResult imageResult;
        public List<IResultFile> ResultFiles { get; } = new List<IResultFile>();

        public FdiImageResult(Fdi.Interface.Dataset.Results.IImageResult imageResult)
        {
            this.imageResult = imageResult;
            // The result must supply an ExtraFiles collection, even an empty one. Files added to
            // it later do not appear in ResultFiles.
            foreach (var file in imageResult.ExtraFiles)
            {
                ResultFiles.Add(new AnalyticsResultFile()
                {
                    File = file.File,
                    Name = file.Name
                });
            }
        }
        public string Path => imageResult.ImagePath;

        public Guid ChannelId => imageResult.ChannelId;
        /// <summary>
        /// Each read builds a new object with X, Y and Z copied, so edits to it never reach the FDI
        /// result.
        /// </summary>
        public AcquisitionParameters AcquisitionParameters =>
            new AcquisitionParameters()
            {
                X = imageResult.AcquisitionParameters.X,
                Y = imageResult.AcquisitionParameters.Y,
                Z = imageResult.AcquisitionParameters.Z
            };
        public Dictionary<string, string> Metadata
        {
            get
            {
                var metadata = new Dictionary<string, string>();
                foreach (var item in imageResult.Metadata)
                {
                    // Values are converted to strings, and a null value stays null. A repeated key
                    // would make Add throw, and a fresh dictionary is built on every read.
                    metadata.Add(item.Key, item.Value?.ToString());
                }
                return metadata;
            }
        }
    }
}
