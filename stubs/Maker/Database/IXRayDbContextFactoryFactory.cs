// Stand-in for the maker's NanoMineral database (factory of measurement database factories): not the real product.
namespace Fei.Applications.NanoMineral.Database
{
    public interface IXRayDbContextFactoryFactory
    {
        /// <summary>The factory of the measurement database in <paramref name="directory"/>; a new one is seeded
        /// from <paramref name="seedDatabaseFile"/> (null: the local reference database).</summary>
        IXRayDbContextFactory CreateFactoryForEmptyMeasurementDb(string directory, string seedDatabaseFile);
    }
}
