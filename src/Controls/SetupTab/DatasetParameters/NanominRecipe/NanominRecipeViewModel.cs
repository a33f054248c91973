/*
 * Presents the watched dataset's processing recipe as a choice among the recipe service's names,
 * plus a placeholder entry meaning no recipe. RefreshState rebuilds the list and reconciles the
 * selection. It runs at construction, on StartWatching, when the Nanomin connection changes, and,
 * queued through the dispatcher service, when recipe names change. It does nothing without an
 * activated NanomineralReports license or an attached Bruker FDI. Services are resolved on every
 * access rather than cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Maps.Analytics.Plugin.Common;
using Maps.Analytics.Plugin.Services;
using Maps.Analytics.Plugin.Services.FdiService;
using Maps.Analytics.Plugin.Services.NanominAppService;
using Maps.Analytics.Plugin.Services.RecipeService;
using Maps.Common.Services;
using Maps.Licensing.Interfaces;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.AnalyticsService;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset;
using Maps.Plugins.ViewModels;

namespace Maps.Analytics.Plugin.Controls.SetupTab.DatasetParameters.NanominRecipe
{
    public class NanominRecipeViewModel : ViewModelBase
    {
        private IAnalyticsDataset currentDataSet;
        private string noRecipeSelectedName = string.Empty;
        private List<string> availableRecipes = new List<string>();

        /// <summary>
        /// Null when there is no analytics service, no current provider, or the provider is not an
        /// IFdiService.
        /// </summary>
        private IFdiService FdiService => (MapsServices.GetService<IAnalyticsService>()?.Current?.ProviderService
                as IFdiService);
        private INanominAppService NanominAppService => AnalyticsServices.Get<INanominAppService>();
        private IRecipeService recipeService => AnalyticsServices.Get<IRecipeService>();
        private ILicenseService LicenseService => AnalyticsServices.Get<ILicenseService>();
        private IDispatcherService dispatcherService => AnalyticsServices.Get<IDispatcherService>();

        /// <summary>
        ///     Nanomin recipe selected in the dataset
        /// </summary>
        public string SelectedRecipe
        {
            get
            {
                // Falls back to the placeholder when there is no dataset, no parameters, or the
                // recipe parameter is unavailable.
                if (currentDataSet != null && currentDataSet.DatasetParameters != null
                    && currentDataSet.DatasetParameters.ProcessingRecipe.IsAvailable)
                {
                    return currentDataSet.DatasetParameters.ProcessingRecipe.Value;
                }

                return noRecipeSelectedName;
            }
            set
            {
                // In those same cases the write is dropped, but the notification still fires, so
                // the view re-reads and shows the getter's fallback.
                if (currentDataSet != null && currentDataSet.DatasetParameters != null
                    && currentDataSet.DatasetParameters.ProcessingRecipe.IsAvailable)
                {
                    currentDataSet.DatasetParameters.ProcessingRecipe.Value = value;
                }

                OnPropertyChanged("SelectedRecipe");
            }
        }

        /// <summary>
        ///     Are any recipes available?
        /// </summary>
        public bool RecipesLoaded => recipeService.RecipeNames.Count > 0;

        /// <summary>
        ///     List of all the available recipes in Nanomin that can be processed
        /// </summary>
        public List<string> AvailableRecipes
        {
            get => availableRecipes;
            set
            {
                availableRecipes = value;
                OnPropertyChanged("AvailableRecipes");
            }
        }

        /// <summary>
        ///     Show a message on mouse hover describing if the combobox is disabled due to no nanomin or wcf service connections
        /// </summary>
        public string RecipesComboboxStatusToolTip
        {
            get
            {
                // The connection is checked first, so when both checks fail only the connection
                // message shows; an empty string means no restriction message.
                if (!this.IsConnectedToNanominWcfService)
                {
                    return "Nanomin connection is required for recipe processing.";
                }

                if (!this.IsNanominInstalledAndConnected)
                {
                    return "Nanomin installation is required for recipe processing.";
                }

                return string.Empty;
            }
        }

        public bool IsConnectedToNanominWcfService => NanominAppService.IsNanominConnected;

        public bool IsNanominInstalledAndConnected => NanominAppService.IsNanominInstalled;

        public bool IsMineralogyLicensed =>
            LicenseService.GetLicense(LicenseOptionName.NanomineralReports).IsActivated;

        /// <summary>
        ///     Create a new Nanomin recipe view model
        /// </summary>
        public NanominRecipeViewModel()
        {
            recipeService.RecipeNamesChanged += RecipeService_RecipeNamesChanged;
            // Runs before any dataset is watched, so the selection resolves to the placeholder at
            // this point.
            RefreshState();
            NanominAppService.IsConnectedToNanominWcfServiceChanged += NanominAppServiceOnIsConnectedToNanominWcfServiceChanged;
        }

        protected override void OnDispose(bool disposing)
        {
            if (disposing)
            {
                // Detaches both service handlers so the long-lived services stop calling into this
                // view model after disposal.
                NanominAppService.IsConnectedToNanominWcfServiceChanged -= NanominAppServiceOnIsConnectedToNanominWcfServiceChanged;
                recipeService.RecipeNamesChanged -= RecipeService_RecipeNamesChanged;
            }

            base.OnDispose(disposing);
        }

        /// <summary>
        ///     Watch the selected dataset
        /// </summary>
        /// <param name="currentDataSet">Newly selected dataset</param>
        public void StartWatching(IAnalyticsDataset currentDataSet)
        {
            this.currentDataSet = currentDataSet;
            RefreshState();
        }

        private void RecipeService_RecipeNamesChanged(object sender, EventArgs e)
        {
            // Queues the refresh on the dispatcher service instead of running it inline, unlike
            // the connection handler.
            dispatcherService.BeginInvoke(() => { RefreshState(); });
        }

        public void RefreshState()
        {
            // Without the license, no list or notifications change, so bindings keep their
            // previous state.
            if (!IsMineralogyLicensed)
            {
                return;
            }

            if (IsBrukerFdi())
            {
                if (IsNanominInstalledAndConnected)
                {
                    var allRecipes = recipeService.RecipeNames.ToList();
                    // Index 0 holds the placeholder, which is also what FirstOrDefault falls back
                    // to below.
                    allRecipes.Insert(0, noRecipeSelectedName);
                    AvailableRecipes = allRecipes;

                    // Example: recipes A and B with the dataset set to C give the list
                    // [placeholder, A, B]; C is missing, so the selection becomes the placeholder.
                    // With no recipes, the selection is left alone and only re-notified.
                    if (RecipesLoaded && !AvailableRecipes.Contains(SelectedRecipe))
                    {
                        SelectedRecipe = AvailableRecipes.FirstOrDefault();
                    }
                    else
                    {
                        OnPropertyChanged("SelectedRecipe");
                    }
                }

                // Raised even when Nanomin is not installed, so the recipe and install-state
                // bindings re-evaluate.
                OnPropertyChanged("AvailableRecipes");
                OnPropertyChanged("RecipesLoaded");
                OnPropertyChanged("IsNanominInstalledAndConnected");
            }
        }

        private void NanominAppServiceOnIsConnectedToNanominWcfServiceChanged(object sender, EventArgs e)
        {
            RefreshState();
        }

        private bool IsBrukerFdi()
        {
            // Must be attached to a Bruker EDX FDI locally or remotely
            var fdiService = FdiService;
            // Reading FdiService once into a local avoids resolving the service twice.
            return fdiService?.Fdi != null && fdiService.CurrentFdiType == FdiType.Bruker;
        }
    }
}
