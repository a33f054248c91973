// Stand-in for the maker's NanoMineral database (migration to schema 110): not the real product.
using System.Linq;
using Fei.Applications.NanoMineral.Database.Fluent3;
using Fei.Applications.NanoMineral.Database.MigratorService.Interfaces;

namespace Fei.Applications.NanoMineral.Database.Fluent3.Provider
{
    /// <summary>Schema 110: recipe and reference names are unique, so later duplicates are dropped.</summary>
    public class MigratorProvider : IMigratorProvider
    {
        public int TargetVersion => 110;

        public void Migrate(XRayDatabaseContent content)
        {
            var recipes = content.Recipes.GroupBy(r => new { r.Name, r.SemConfiguration }).Select(g => g.First()).ToList();
            content.Recipes.Clear();
            content.Recipes.AddRange(recipes);

            var references = content.BseCalibrationList.GroupBy(r => r.ChemicalFormula).Select(g => g.First()).ToList();
            content.BseCalibrationList.Clear();
            content.BseCalibrationList.AddRange(references);
        }
    }
}
