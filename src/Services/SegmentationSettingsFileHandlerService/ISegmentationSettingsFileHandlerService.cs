/*
 * Declares named storage of segmentation settings, with the list of stored names and an event
 * raised when that collection changes.
 */
using System.Collections.Generic;
using ImageProcessing.SampleSegmentation;

namespace Maps.Analytics.Plugin.Services.SegmentationSettingsFileHandlerService
{
    public interface ISegmentationSettingsFileHandlerService
    {
        bool SaveSettings(string settingsName, SampleSegmentationSettings settings);
        SampleSegmentationSettings GetSettings(string settingsName);
        IReadOnlyList<string> AllSettingsNames { get; }
        event System.Action SettingsCollectionChanged;
    }
}
