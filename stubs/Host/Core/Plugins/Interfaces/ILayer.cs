// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces
{
    using System;
    using System.Windows.Media;
    using Fei.Types;
    using Maps.Plugins.DataTypes;

    /// <summary>
    /// A layer of the project: placed on the stage, with a name.
    /// </summary>
    public interface ILayer : ILayerPluginInfo
    {
        event EventHandler DisplayNameChanged;

        string DisplayName { get; set; }

        /// <summary>
        /// The plug-in that created the layer (Guid.Empty for the host).
        /// </summary>
        Guid PluginGuid { get; }

        LayerPermission Permissions { get; set; }

        /// <summary>
        /// Stage position of the layer's centre.
        /// </summary>
        PositionValue StagePosition { get; }

        AngleValue LayerRotation { get; }

        LengthValue Width { get; }

        LengthValue Height { get; }

        /// <summary>
        /// Transform from the layer's stage coordinates to the project's (metres).
        /// </summary>
        Matrix AggregatedTransform { get; }
    }
}
