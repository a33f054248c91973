namespace Maps.Analytics.Plugin.Controls.MenuBar
{
    /// <summary>
    /// Interaction logic for AnalyticsMenuItems.xaml
    /// </summary>
    public partial class AnalyticsMenuItems
    {
        /// <summary>
        /// Code-behind only loads the XAML menu; the DataContext is an AnalyticsMenuItemsViewModel.
        /// </summary>
        public AnalyticsMenuItems()
        {
            this.InitializeComponent();
        }
    }
}
