/*
 * Keeps a set of recipe names and rebuilds it on a background task whenever the mre database is
 * updated or the connection state of the nanomin WCF service changes. A rebuild takes the valid
 * recipes for all SEM configurations from the database service's recipe validator, flattens them
 * into distinct names and swaps the new set in. RecipeNamesChanged is raised after every attempt,
 * including when the service is not connected and the old set is kept.
 */
using System.Collections.Generic;
using System.Linq;
using Maps.Analytics.Plugin.Services.MreDatabaseService;
using Maps.Analytics.Plugin.Services.NanominAppService;
using Fei.Applications.NanoMineral.BasicTypes;
using Fei.Applications.NanoMineral.BasicTypes.Models;
using Maps.Plugins.Services;
using System.Threading.Tasks;
using System;

namespace Maps.Analytics.Plugin.Services.RecipeService
{
	public class RecipeService : IRecipeService
	{
		private readonly IMreDatabaseService mreDatabaseService;
		private readonly INanominAppService nanominAppService;

		public event EventHandler RecipeNamesChanged;

		/// <summary>
		/// Sorted without regard to case by lowercasing, so {"b", "A"} gives ["A", "b"]; each read
		/// builds a new list from whichever set is current.
		/// </summary>
		public List<string> RecipeNames => recipeNames.OrderBy(s => s.ToLower()).ToList();

		HashSet<string> recipeNames = new HashSet<string>();

		public RecipeService(IMreDatabaseService mreDatabaseService, INanominAppService nanominAppService)
		{
			Log.Info("Initializing...");
			this.mreDatabaseService = mreDatabaseService;
			this.nanominAppService = nanominAppService;

			this.mreDatabaseService.MreDatabaseUpdated += MreDatabaseService_MreDatabaseUpdated;
			this.nanominAppService.IsConnectedToNanominWcfServiceChanged += NanominAppService_IsConnectedToNanominWcfServiceChanged;
			Log.Info("Initialized");
		}

		private void NanominAppService_IsConnectedToNanominWcfServiceChanged(object sender, EventArgs e)
		{
			Log.Info($"updating recipes via connection update");
			UpdateRecipeList();
		}

		private void MreDatabaseService_MreDatabaseUpdated(object sender, EventArgs e)
		{
			Log.Info($"updating recipes via mre database update");
			UpdateRecipeList();
		}

		private void UpdateRecipeList()
		{
			// The rebuilt set replaces the field as a whole instead of being edited in place, so a
			// reader iterates either the old set or the new one.
			Task.Factory.StartNew(() =>
			{
				Log.Info($"Updating list of recipes from MRE database...");
				if (nanominAppService.IsNanominConnected)
				{
					recipeNames = GetRecipeNames(mreDatabaseService.GetRecipeValidator().GetValidRecipesForAllSemConfigurations());
				}
				else
				{
					Log.Warning("Unable to update recipe list as we are not connected to nanomin service.");
				}

				// Raised even when nothing was refreshed, so subscribers may read a list that has
				// not changed.
				RecipeNamesChanged?.Invoke(this, EventArgs.Empty);
			});
		}

		/// <returns>
		/// Collection of strings that represent recipe names
		/// </returns>
		private HashSet<string> GetRecipeNames(IEnumerable<KeyValuePair<ISemConfiguration, List<Recipe>>> semConfigrationToRecipesDict)
		{
			Log.Info($"Getting recipe names");
			var retVal = new HashSet<string>();
			foreach (var keyPair in semConfigrationToRecipesDict)
			{
				foreach (var recipe in keyPair.Value)
				{
					// A recipe name that appears under several SEM configurations is kept as a
					// single entry.
					retVal.Add(recipe.Name);
				}
			}

			Log.Info($"Recipe names found: {retVal.Count}");
			return retVal;
		}
	}
}
