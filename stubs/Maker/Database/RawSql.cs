// Stand-in for the maker's NanoMineral database (SQL statements of the measurement database): not the real product.
namespace Fei.Applications.NanoMineral.Database
{
    /// <summary>SQL statements run through <see cref="IXRayDbContext.ExecuteSql"/>.</summary>
    public static class RawSql
    {
        public const string DeleteAllMeasuredPointSpatialLookup = "DELETE FROM MeasuredPointSpatialLookup";

        public static string GenerateMeasuredPointIndex()
        {
            return "INSERT INTO MeasuredPointSpatialLookup (MeasuredPoint_Id, TileX, TileY, X, Y) "
                   + "SELECT Id, TileX, TileY, X, Y FROM MeasuredPoints";
        }
    }
}
