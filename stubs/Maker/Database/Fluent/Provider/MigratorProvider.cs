// Stand-in for the maker's NanoMineral database (migration to schema 109): not the real product.
using Fei.Applications.NanoMineral.Database.Fluent3;
using Fei.Applications.NanoMineral.Database.MigratorService.Interfaces;

namespace Fei.Applications.NanoMineral.Database.Fluent.Provider
{
    /// <summary>Schema 109: tile sets are found by outside id, so every tile set gets a lookup row for its own id.</summary>
    public class MigratorProvider : IMigratorProvider
    {
        public int TargetVersion => 109;

        public void Migrate(XRayDatabaseContent content)
        {
            foreach (var tileSet in content.TileSets)
            {
                if (!content.TileSetIdLookup.Exists(l => l.TileSet_Id == tileSet.Id))
                {
                    content.TileSetIdLookup.Add(new BasicTypes.Models.TileSetIdLookup(tileSet.Id, tileSet.Id));
                }
            }
        }
    }
}
