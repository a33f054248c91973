// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces.Controls
{
    using System;
    using System.ComponentModel.Composition;

    /// <summary>
    /// Exports a status bar control to the host through MEF.
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ExportStatusBarControlAttribute : ExportAttribute
    {
        public ExportStatusBarControlAttribute()
            : base(typeof(IStatusBarControl))
        {
        }
    }
}
