/*
 * A popup page that lets the user pick a country from a searchable list and reports the outcome
 * through a task. Each time the page appears it creates a new completion source, styles the search
 * bar, then selects and scrolls to the view model's selected country. When the page disappears,
 * that source is completed with the view model's ReturnValue, so a caller awaiting PopupClosedTask
 * receives it.
 */
using PelsaTix.ViewModels;
using Rg.Plugins.Popup.Pages;
using System;
using System.Threading.Tasks;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using com.LanvoTo.MobileAppService;
using Xamarin.Essentials;

namespace PelsaTix.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CountrySelectPage : PopupPage
    {

        private CountrySelectViewModel _viewModel;

        private TaskCompletionSource<Tuple<CountrySelectViewModel.EnumOutputType, Country>> _taskCompletionSource;
        /// <summary>
        /// Reads the source that OnAppearing creates and OnDisappearing completes.
        /// </summary>
        public Task<Tuple<CountrySelectViewModel.EnumOutputType,Country>> PopupClosedTask { get => _taskCompletionSource.Task; }

        public CountrySelectPage() {
            InitializeComponent();
            BindingContext = _viewModel = new CountrySelectViewModel();
        }


        protected override async void OnAppearing() {  

            if (DeviceInfo.Platform == DevicePlatform.Android) {
                searchBar.SetAppThemeColor(SearchBar.BackgroundColorProperty, (Color)Application.Current.Resources["CardBackground"],
                             (Color)Application.Current.Resources["CardBackgroundDark"]);

                searchBar.SetAppThemeColor(SearchBar.TextColorProperty, Color.Black, Color.White);
                searchBar.SetAppThemeColor(SearchBar.CancelButtonColorProperty, Color.Black, Color.White);   
            }
            else {
                // The major version is the text before the first dot, or 0 if there is none. For
                // example, "14.2" gives 14, which is above 13, so the theme-aware text colour is
                // used. "13.7" gives 13, so the text stays black.
                if (int.Parse(DeviceInfo.VersionString.IndexOf(".") > 0
                 ? DeviceInfo.VersionString.Substring(0, DeviceInfo.VersionString.IndexOf("."))
                 : "0") > 13) {
                    searchBar.SetAppThemeColor(SearchBar.BackgroundColorProperty, (Color)Application.Current.Resources["CardBackground"],
                                 (Color)Application.Current.Resources["CardBackgroundDark"]);

                    searchBar.SetAppThemeColor(SearchBar.TextColorProperty, Color.Black, Color.White);
                    searchBar.SetAppThemeColor(SearchBar.CancelButtonColorProperty, Color.Black, Color.White);
                }
                else {
                    searchBar.SetAppThemeColor(SearchBar.BackgroundColorProperty, (Color)Application.Current.Resources["CardBackground"],
                                 (Color)Application.Current.Resources["CardBackgroundDark"]);
                    searchBar.TextColor = Color.Black; 
                    searchBar.SetAppThemeColor(SearchBar.CancelButtonColorProperty, Color.Black, Color.White);
                }
            }

            base.OnAppearing();
            // A new source is made on every appearance because OnDisappearing calls SetResult,
            // which can run only once per source.
            _taskCompletionSource = new TaskCompletionSource<Tuple<CountrySelectViewModel.EnumOutputType, Country>>();
            
            // Waits 150 ms before the preselected country is applied to the list.
            await Task.Delay(150);

            if (_viewModel.SelectedCountry != null) {
                cview.SelectedItem = _viewModel.SelectedCountry;
                cview.ScrollTo(cview.SelectedItem, animate: false); 
            }                
        }

        protected override void OnDisappearing() {
            base.OnDisappearing();

            _taskCompletionSource.SetResult(((CountrySelectViewModel)BindingContext).ReturnValue);
        }

        private void searchBar_TextChanged(object sender, TextChangedEventArgs e) {
            // The call is not awaited, so the handler returns before the search finishes.
            _viewModel.SearchCommand.ExecuteAsync(searchBar.Text);
        }
    }
}
