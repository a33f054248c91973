/*
 * Lists recipe names and offers a RecipeNamesChanged event.
 */
using System;
using System.Collections.Generic;

namespace Maps.Analytics.Plugin.Services.RecipeService
{
    public interface IRecipeService
    {
        List<string> RecipeNames { get; }

        event EventHandler RecipeNamesChanged;
    }
}
