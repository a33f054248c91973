/*
 * Immutable description of one result channel: its name, display color, additive flag, free-form
 * metadata and optional group GUID. The constructor rebuilds the color with Color.FromRgb, which
 * drops the incoming alpha, so the stored color is always fully opaque. The metadata dictionary is
 * kept by reference, so later changes to it show through here.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using Maps.Plugins.Data.DataTypes;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.TileLayer.LayerData;

namespace Maps.Analytics.Plugin.PublicServices.AnalyticsProvider.Dataset
{
    public class AnalyticsChannelMetadata : IAnalyticsChannelMetadata
    {
        public string Name { get; }

        public Color Color { get; }

        public bool IsAdditive { get; }

        public Dictionary<string, object> Metadata { get; }
        /// <summary>
        /// Null when the channel belongs to no group.
        /// </summary>
        public Guid? ChannelGroupGuid { get; }

        public AnalyticsChannelMetadata(string name, Color color, bool isAdditive, Dictionary<string, object> metadata, Guid? groupGuid)
        {
            this.Name = name;
            this.Color = Color.FromRgb(color.R, color.G, color.B);
            this.IsAdditive = isAdditive;
            this.Metadata = metadata;
            this.ChannelGroupGuid = groupGuid;
        }
    }
}
