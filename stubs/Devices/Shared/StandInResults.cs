// Stand-in shared by the device stand-ins (FDI devices, Velox): not the real product.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using FdiResults = Fdi.Interface.Dataset.Results;
using VeloxResults = Maps.Analytics.Velox.Interface.Dataset.Results;

namespace Maps.Stubs.Devices
{
    /// <summary>The channels, image results and extra files a dataset has written.</summary>
    public class StandInResults : FdiResults.IResults, VeloxResults.IVeloxResults
    {
        private readonly List<Guid> channels = new List<Guid>();
        private readonly Dictionary<Guid, StandInChannelMetadata> metadata = new Dictionary<Guid, StandInChannelMetadata>();
        private readonly List<StandInChannelGroup> groups = new List<StandInChannelGroup>();
        private readonly List<StandInResultFile> extraFiles = new List<StandInResultFile>();
        private readonly Dictionary<Guid, StandInImageResult> images = new Dictionary<Guid, StandInImageResult>();
        private EventHandler<VeloxResults.IImageResult> veloxImageResultAvailable;

        public event EventHandler ChannelListChanged;

        public event EventHandler<FdiResults.IImageResult> ImageResultAvailable;

        event EventHandler<VeloxResults.IImageResult> VeloxResults.IVeloxResults.ImageResultAvailable
        {
            add => veloxImageResultAvailable += value;
            remove => veloxImageResultAvailable -= value;
        }

        public IReadOnlyList<Guid> ChannelList => channels;

        public IReadOnlyDictionary<Guid, FdiResults.IChannelMetadata> ChannelMetadaByChannelId =>
            metadata.ToDictionary(p => p.Key, p => (FdiResults.IChannelMetadata)p.Value);

        public IReadOnlyDictionary<Guid, VeloxResults.IChannelMetadata> ChannelMetadataByChannelId =>
            metadata.ToDictionary(p => p.Key, p => (VeloxResults.IChannelMetadata)p.Value);

        public IReadOnlyList<FdiResults.IChannelGroup> ChannelGroupList => groups;

        IReadOnlyList<VeloxResults.IChannelGroup> VeloxResults.IVeloxResults.ChannelGroupList => groups;

        public IReadOnlyList<FdiResults.IResultFile> ExtraFiles => extraFiles;

        IReadOnlyList<VeloxResults.IResultFile> VeloxResults.IVeloxResults.ExtraFiles => extraFiles;

        public FdiResults.IImageResult GetImageResult(Guid imageResultId) => Find(imageResultId);

        VeloxResults.IImageResult VeloxResults.IVeloxResults.GetImageResult(Guid imageResultId) => Find(imageResultId);

        /// <summary>The id of the named channel, added (in the named group) when new.</summary>
        public Guid GetOrAddChannel(string name, Color color, string groupName)
        {
            var existing = metadata.FirstOrDefault(p => p.Value.Name == name);
            if (existing.Value != null)
            {
                return existing.Key;
            }

            var group = groups.FirstOrDefault(g => g.DisplayName == groupName);
            if (group == null)
            {
                group = new StandInChannelGroup(groupName);
                groups.Add(group);
            }

            var id = Guid.NewGuid();
            channels.Add(id);
            metadata[id] = new StandInChannelMetadata(name, color, group.Guid);
            ChannelListChanged?.Invoke(this, EventArgs.Empty);
            return id;
        }

        public void Add(StandInImageResult result)
        {
            images[result.Id] = result;
            ImageResultAvailable?.Invoke(this, result);
            veloxImageResultAvailable?.Invoke(this, result);
        }

        public void AddExtraFile(string name, string file)
        {
            if (!extraFiles.Any(f => f.File == file))
            {
                extraFiles.Add(new StandInResultFile(name, file));
            }
        }

        private StandInImageResult Find(Guid id) => images.TryGetValue(id, out var result) ? result : null;
    }
}
