/*
 * Shows a searchable country list bound to a CountryViewModel and hands the view model's
 * ReturnValue back to the caller through PopupClosedTask. OnAppearing builds the title, creates a
 * new completion source and restores the saved selection, and OnDisappearing completes that
 * source. The focus handlers show one of focusBar and unfocusBar and hide the other, depending on
 * whether the search bar has focus.
 */
using System;
using System.Threading.Tasks;
using PelsaTix.Resources.TextResourcing;
using PelsaTix.ViewModels;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelsaTix.Views.Help
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CountryPage
    {
        CountryViewModel _viewModel;

        /// <summary>
        /// Read this after OnAppearing has run, because each appearance replaces the source behind
        /// it with a new one.
        /// </summary>
        public Task<Tuple<CountryViewModel.EnumOutputType, com.LanvoTo.MobileAppService.Country>> PopupClosedTask => _taskCompletionSource.Task;
        TaskCompletionSource<Tuple<CountryViewModel.EnumOutputType, com.LanvoTo.MobileAppService.Country>> _taskCompletionSource;

        public CountryPage()
        {
            InitializeComponent();

            BindingContext = _viewModel = new CountryViewModel();


        }

        protected override async void OnAppearing()
        {
            SetTitle();

            focusBar.IsVisible = false;
            unfocusBar.IsVisible = true;

            base.OnAppearing();

            _taskCompletionSource = new TaskCompletionSource<Tuple<CountryViewModel.EnumOutputType, com.LanvoTo.MobileAppService.Country>>();

            // After a 150 ms pause, the previously selected country is selected again and scrolled
            // into view without animation.
            await Task.Delay(150);
            if (_viewModel.SelectedCountry != null)
            {
                cview.SelectedItem = _viewModel.SelectedCountry;
                cview.ScrollTo(cview.SelectedItem, null, ScrollToPosition.MakeVisible, false);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // SetResult can complete a source only once, and OnAppearing creates a new source each
            // time, so each appear and disappear cycle reports once.
            _taskCompletionSource.SetResult(((CountryViewModel)BindingContext).ReturnValue);
        }

        private void searchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The returned task is not awaited, so every text change starts a search with the
            // current text.
            _viewModel.SearchCommand.ExecuteAsync(searchBar.Text);
        }

        private async void FocusCountry_Tapped(object sender, EventArgs e)
        {

            // The bars are swapped and focus is given to the search bar only after a 200 ms pause.
            await Task.Delay(200);
            unfocusBar.IsVisible = false;
            focusBar.IsVisible = true;

            searchBar.Focus();
        }

        private void ClearEntry_Tapped(object sender, EventArgs e)
        {
            // Changing the text to empty raises TextChanged, which then runs the search with an
            // empty string.
            searchBar.Text = "";
        }

        private void Search_Tapped(object sender, EventArgs e)
        {
        }

        public void SetTitle()
        {
            // SetTitle runs on every appearance, so the title view is cleared and then built
            // again.
            Shell.SetTitleView(this, null);

            // The title label goes in the first Auto column, and the Star column between the Auto
            // columns takes the remaining width.
            Grid topBanner = new Grid
            {
                ColumnDefinitions = {
                        new ColumnDefinition{ Width = new GridLength(2, GridUnitType.Auto)},
                        new ColumnDefinition{ Width = new GridLength(2, GridUnitType.Star)},
                        new ColumnDefinition{ Width = new GridLength(2, GridUnitType.Auto)},
                    }
            };

            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                topBanner.HeightRequest = 44;
                topBanner.VerticalOptions = LayoutOptions.Center;
            }
            topBanner.Children.Add(new Label { Text = "Country", VerticalOptions = LayoutOptions.Center, VerticalTextAlignment = TextAlignment.Center, Style = (Style)Application.Current.Resources["HeaderTitle"] }, 0, 0);

            Shell.SetTitleView(this, topBanner);
        }

        private void searchBar_Unfocused(object sender, FocusEventArgs e)
        {
            unfocusBar.IsVisible = true;
            focusBar.IsVisible = false;
        }

        private void searchBar_Focused(object sender, FocusEventArgs e)
        {
            unfocusBar.IsVisible = false;
            focusBar.IsVisible = true;
        }
    }
}
