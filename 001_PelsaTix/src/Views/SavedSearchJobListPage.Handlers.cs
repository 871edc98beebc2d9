/*
 * Shows the jobs of one saved search: the page builds its view model from the search ID and
 * restricted flag, makes it the binding context, and on each appearance forwards the event to the
 * view model before building a custom Shell title bar. The title bar is built one second later
 * from the view model's Title, so it shows that value at that moment.
 */
using System;
using PelsaTix.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelsaTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SavedSearchJobListPage : ContentPage
    {
        SavedSearchesJobListViewModel _viewModel;

        public SavedSearchJobListPage(string savedSearchID, bool restricted)
        {
            InitializeComponent();

            // The same instance is kept in the field so OnAppearing and SetTitle work on the model
            // the XAML bindings use.
            BindingContext = _viewModel = new SavedSearchesJobListViewModel(savedSearchID,restricted);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _viewModel.OnAppearing();
            SetTitle();
        }

        private async void SaveJob(object sender, EventArgs e)
        {
            
        }

        private async void item_Unfocused(object sender, FocusEventArgs e)
        {
            // When an item loses focus, focus goes back to the list at once and again after half a
            // second.
            ItemsListView.Focus();
            await System.Threading.Tasks.Task.Delay(500);
            ItemsListView.Focus();
        }


        public async void SetTitle()
        {
            // Waits a second, then clears any existing title view before setting the new grid.
            await System.Threading.Tasks.Task.Delay(1000);
            Shell.SetTitleView(this, null);

            var headerGrid = new Grid()
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition {Width = new GridLength(2, GridUnitType.Auto)},
                    new ColumnDefinition {Width = new GridLength(2, GridUnitType.Star)},
                    new ColumnDefinition {Width = new GridLength(2, GridUnitType.Auto)},
                },
            };


            // On iOS the grid is fixed at 44 units high and centred vertically; other platforms
            // keep the default sizing.
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                headerGrid.HeightRequest = 44;
                headerGrid.VerticalOptions = LayoutOptions.Center;
            }

            // The label goes in column 0, row 0; the resource lookup throws if the app resources
            // lack "HeaderTitle".
            headerGrid.Children.Add(new Label()
            {
                Text = _viewModel.Title,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Style = (Style)Application.Current.Resources["HeaderTitle"]
            }, 0, 0);

            var stackLayout = new StackLayout()
            {
                Padding = 0,
                Spacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
            };




            Shell.SetTitleView(this, headerGrid);
        }
    }
}
