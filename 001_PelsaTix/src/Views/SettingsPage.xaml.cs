/*
 * Shows a settings screen whose Shell title bar is rebuilt on each appearance, and which asks for
 * confirmation before clearing cached app data or deleting the account. The page creates one
 * SettingsViewModel as its binding context. On appearing it calls the view model first, then
 * builds the title. Cache clearing happens in the page itself, while account deletion is passed to
 * the view model.
 */
using PelsaTix.Helpers;
using PelsaTix.Resources.Custom;
using PelsaTix.ViewModels;
using MonkeyCache.FileStore;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelsaTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {
        /// <summary>
        /// Created once in the constructor and shared with the XAML bindings, so the page and its
        /// bindings always use the same instance.
        /// </summary>
        SettingsViewModel _viewModel;
        bool loaded = false;

        public SettingsPage()
        {
            InitializeComponent();

            BindingContext = _viewModel = new SettingsViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _viewModel.OnAppearing();

            // Runs on every appearance, so the title view is rebuilt each time the page returns to
            // view.
            SetTitle();

            loaded = true;
        }

        private void Button_Clicked()
        {
            // Only these five keys are emptied, so a new cached key must be added here to be
            // cleared. The popup follows the last removal.
            Barrel.Current.Empty(key: "SavedJobs");
            Barrel.Current.Empty(key: "SearchHistory");
            Barrel.Current.Empty(key: "DataList");
            Barrel.Current.Empty(key: "RecentSearch");
            Barrel.Current.Empty(key: "ViewedJobs");
            Popup.StartPopup("App Data Cleared");
        }

        async void ClearClick(object sender, EventArgs e)
        {
            // Only "Yes" returns true. "No" or dismissing the alert leaves the cache as it is.
            bool answer = await DisplayAlert("", "Clearing your app data will remove your Search History and Saved Jobs. Would you like to continue?", "Yes", "No");
            if (answer)
            {
                Button_Clicked();
            }
        }

        async void DeleteClick(object sender, EventArgs e)
        {
            // Same confirmation pattern as clearing, but the deletion itself is done by the view
            // model.
            bool answer = await DisplayAlert("", "This will permanently delete your LanvoTo account, are you sure?", "Yes", "No");
            if (answer)
            {
                _viewModel.OnDeleteClicked();
            }
        }

        public void Clear(object sender, EventArgs e)
        {
            ToolbarItems.Clear();
        }

        public void SetTitle()
        {
            // Clears the old title view before the new grid is assigned at the end.
            Shell.SetTitleView(this, null);
            // Column 0 holds the label and the star column takes the remaining width. The third
            // column stays empty.
            var grid = new Grid
            {
                ColumnDefinitions = {
                new ColumnDefinition { Width = new GridLength(2, GridUnitType.Auto) },
                new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
                new ColumnDefinition { Width = new GridLength(2, GridUnitType.Auto) },
            }
            };
            // On iOS the bar is fixed at 44 units and centered vertically. Other platforms keep
            // the default sizing.
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                grid.HeightRequest = 44;
                grid.VerticalOptions = LayoutOptions.Center;
            }
            // The style is looked up by key in the application resources, so that entry must exist
            // when the title is built.
            grid.Children.Add(new Label
            {
                Text = "Settings",
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Style = (Style)Application.Current.Resources["HeaderTitle"]
            }, 0, 0);

            Shell.SetTitleView(this, grid);
        }
    }
}
