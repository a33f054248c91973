/*
 * Creates a copier for a given source and destination folder pair.
 */
namespace Maps.Analytics.Plugin.Common.DirectoryCopier
{
    public interface IDirectoryCopierFactory
    {
        IDirectoryCopier Create(string sourceDirectory, string destinationDirectory);
    }
}
