/*
 * Copies a folder tree whose source and destination were fixed at creation.
 */
namespace Maps.Analytics.Plugin.Common.DirectoryCopier
{
    public interface IDirectoryCopier
    {
        void Copy();
    }
}
