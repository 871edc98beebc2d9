/*
 * Shows saved searches on a page whose binding context is a view model built from the constructor
 * flag. The page swaps the Shell title bar for a grid that shows the view model's title. Each time
 * the page appears, it refreshes the view model, rebuilds the title and shows Add and Bar; a tap
 * hides them until the next appearance.
 */
using PelsaTix.ViewModels;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelsaTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SavedSearchesCustomTab : ContentPage
    {
        SavedSearchesViewModel _viewModel;
        public SavedSearchesCustomTab(bool showNormal)
        {
            InitializeComponent();
            AddMultiSelectBar();
            // The same instance is kept in _viewModel so other members reach it without casting
            // BindingContext.
            BindingContext = _viewModel = new SavedSearchesViewModel(showNormal);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _viewModel.OnAppearing();
            // SetTitle runs after the view model's own appearing step, so the label reads Title as
            // it stands then.
            SetTitle();
            Add.IsVisible = true;
            Bar.IsVisible = true;
        }

        public void SetTitle()
        {

            Shell.SetTitleView(this, null);

            // Two equal star columns sit either side of a fixed 2-unit column; only column 0 gets
            // content, so the label takes about half the width.
            var cards = new Grid
            {
                ColumnDefinitions = {
                        new ColumnDefinition {Width = new GridLength(2, GridUnitType.Star)},
                        new ColumnDefinition {Width = new GridLength(2)},
                        new ColumnDefinition {Width = new GridLength(2, GridUnitType.Star)},
                    },
            };

            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                cards.HeightRequest = 44;
                cards.VerticalOptions = LayoutOptions.Center;
            }

            cards.Children.Add(new Label
            {
                Text = _viewModel.Title,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Style = (Style)Application.Current.Resources["HeaderTitle"]
            }, 0, 0);

            Shell.SetTitleView(this, cards);
        }

        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // These stay hidden until OnAppearing makes them visible again.
            Add.IsVisible = false;
            Bar.IsVisible = false;
        }
    }
}
