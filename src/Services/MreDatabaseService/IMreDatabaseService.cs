/*
 * Gives access to the MRE database context and recipe validator, and exposes an MreDatabaseUpdated
 * event.
 */
using System;
using Fei.Applications.NanoMineral.Database;
using NanoMineralModel.RecipeHelpers;

namespace Maps.Analytics.Plugin.Services.MreDatabaseService
{
    public interface IMreDatabaseService
    {
        IRecipeValidator GetRecipeValidator();

        IXRayDbContext GetMreDatabaseContext();

        event EventHandler MreDatabaseUpdated;
    }
}
