// Stand-in for the maker's NanoMineral model (recipe validation): not the real product.
using System.Collections.Generic;
using Fei.Applications.NanoMineral.BasicTypes;
using Fei.Applications.NanoMineral.BasicTypes.Models;

namespace NanoMineralModel.RecipeHelpers
{
    public interface IRecipeValidator
    {
        /// <summary>The valid recipes of the reference database, by SEM configuration.</summary>
        IEnumerable<KeyValuePair<ISemConfiguration, List<Recipe>>> GetValidRecipesForAllSemConfigurations();
    }
}
