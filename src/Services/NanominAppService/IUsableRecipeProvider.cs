using System;
using System.Collections.Generic;

namespace Maps.Analytics.Plugin.Services.NanominAppService
{
    /// <summary>
    /// Provides a list of all valid(for current configuration) recipes found in the loaded
    /// recipe database xml file
    /// </summary>
    public interface IUsableRecipeProvider
    {
        /// <summary>
        /// The names of the usable recipes.
        /// </summary>
        List<string> RecipeNames { get; }

        /// <summary>
        /// Raised when the recipe list has been loaded.
        /// </summary>
        event EventHandler RecipesAvailable;

        /// <summary>
        /// Determines if the given recipe is applicable for the target voltage
        /// </summary>
        /// <returns>True if the recipe is valid determined by the nanomineral configuration and the selected voltages.</returns>
        bool RecipeClassifiable(string recipeName, double targetVoltageKv);

        /// <summary>
        /// Gets the voltage from the recipe based on the selected Nanomin Configuration(currently only ISE supported). Returns all voltages if the
        /// configuration is being ignored.
        /// </summary>
        IEnumerable<double> ValidVoltages(string selectedRecipe);

        /// <summary>
        /// Determines if the given recipe has expected Synthetic Data variable names for the target voltage
        /// </summary>
        /// <returns>True if the recipe contains Synthetic Data for the voltage energy.</returns>
        bool RecipeContainsSynthetics(string recipeName, double targetVoltageKv);
    }
}
