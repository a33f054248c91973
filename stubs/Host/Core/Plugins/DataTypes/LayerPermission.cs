// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.DataTypes
{
    using System;

    /// <summary>
    /// What the user may do with a layer.
    /// </summary>
    [Flags]
    public enum LayerPermission
    {
        All = 0,
        NoRemove = 1
    }
}
