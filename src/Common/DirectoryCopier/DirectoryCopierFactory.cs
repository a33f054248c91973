/*
 * Builds a DirectoryCopier bound to one source and destination pair; each Create returns a new
 * instance.
 */
namespace Maps.Analytics.Plugin.Common.DirectoryCopier
{
    public class DirectoryCopierFactory : IDirectoryCopierFactory
    {
        public IDirectoryCopier Create(string sourceDirectory, string destinationDirectory)
        {
            return new DirectoryCopier(sourceDirectory, destinationDirectory);
        }
    }
}
