// Stand-in for the maker's NanoMineral model (recipe validation): not the real product.
using System.Collections.Generic;
using System.Linq;
using Fei.Applications.NanoMineral.BasicTypes;
using Fei.Applications.NanoMineral.BasicTypes.Models;
using Fei.Applications.NanoMineral.Database;
using Fei.Applications.NanoMineral.Utils.Interfaces.Services;
using NanoMineralModel.MineralDatabase;

namespace NanoMineralModel.RecipeHelpers
{
    /// <summary>Reads the recipes of the reference database; a recipe is valid when it is named, has a SEM
    /// configuration and classifies at least one mineral.</summary>
    public class RecipeValidator : IRecipeValidator
    {
        private readonly MineralReferenceDbContextFactory dbContextFactory;

        public RecipeValidator(MineralReferenceDbContextFactory dbContextFactory, MineralReferenceDataLoaderFactory dataLoaderFactory,
            IColourTheme colourTheme)
        {
            this.dbContextFactory = dbContextFactory;
        }

        public IEnumerable<KeyValuePair<ISemConfiguration, List<Recipe>>> GetValidRecipesForAllSemConfigurations()
        {
            using (var context = dbContextFactory.Connect(DbConnectMode.ReadOnly))
            {
                return context.Recipes
                    .Where(r => !string.IsNullOrWhiteSpace(r.Name) && r.SemConfiguration != null && r.MineralNames.Count > 0)
                    .GroupBy(r => r.SemConfiguration)
                    .Select(g => new KeyValuePair<ISemConfiguration, List<Recipe>>(g.Key, g.ToList()))
                    .ToList();
            }
        }
    }
}
