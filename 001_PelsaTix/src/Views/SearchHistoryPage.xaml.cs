/*
 * Shows the search history screen and binds it to a view model created once in the constructor.
 * Each time the page appears, it calls the view model's OnAppearing and then rebuilds the Shell
 * title bar with the view model's title and a tappable "Clear History" link. Tapping the link asks
 * for confirmation and clears the history through the view model, but only when entries exist and
 * the user answers Yes.
 */
using System;
using PelsaTix.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelsaTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchHistoryPage : ContentPage
    {
        private SearchHistoryViewModel _viewModel;

        public SearchHistoryPage()
        {
            InitializeComponent();
            // The same instance is kept in the field so handlers can reach it without casting
            // BindingContext.
            BindingContext = _viewModel = new SearchHistoryViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _viewModel.OnAppearing();
            // Runs after the view model's OnAppearing, so the label shows the title as it stands
            // at that point.
            SetTitle();
        }

        private async void ClearClick(object sender, EventArgs e)
        {
            // With an empty history, no dialog is shown and nothing happens.
            if (_viewModel.SearchHistory.Count > 0)
            {
                bool isRemove = await DisplayAlert("", "Are you sure you want to remove all searches from your history", "Yes", "No");

                if (isRemove)
                    _viewModel.ClearSearchHistory();
            }
        }
        public void SetTitle()
        {
            // SetTitle runs on every appearance, so the previous title view is dropped before the
            // new one is built.
            Shell.SetTitleView(this, null);

            // The Auto columns fit the title on the left and the link on the right, and the star
            // column takes the width left between them.
            Grid grid = new Grid()
            {
                ColumnDefinitions = {
                        new ColumnDefinition { Width = new GridLength(2, GridUnitType.Auto) },
                        new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(2, GridUnitType.Auto) }
                    },
            };

            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                grid.HeightRequest = 44;
                grid.VerticalOptions = LayoutOptions.Center;
            }

            grid.Children.Add(new Label
            {
                Text = _viewModel.Title,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Style = (Style)Application.Current.Resources["HeaderTitle"],
            }, 0, 0);

            var stackLayout = new StackLayout
            {
                Spacing = 0,
                Padding = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            // The recognizer sits on the whole stack, so taps on its padding area count as well as
            // taps on the label.
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += ClearClick;
            stackLayout.GestureRecognizers.Add(tapGestureRecognizer);

            stackLayout.Children.Add(new Label
            {
                Text = "Clear History",
                Margin = 10,
                Style = (Style)Application.Current.Resources["HeaderLink"],
                HorizontalTextAlignment = TextAlignment.Center
            });

            // Column 2 is the right-hand Auto column, and column 1 stays empty as the spacer.
            grid.Children.Add(stackLayout, 2, 0);

            Shell.SetTitleView(this, grid);
        }
    }
}
