/*
 * Hands out an IXRayDbContext and an IRecipeValidator for the MRE database.
 */
using Fei.Applications.NanoMineral.Database;
using NanoMineralModel.RecipeHelpers;

namespace Maps.Analytics.Plugin.Services.MreDatabaseService
{
    public interface IMreDatabaseAccessor
    {
        IXRayDbContext GetDbContext();

        IRecipeValidator GetRecipeValidator();
    }
}
