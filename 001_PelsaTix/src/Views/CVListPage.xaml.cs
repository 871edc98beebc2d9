/*
 * Shows a page whose bindings and lifecycle go to one CVListViewModel made in the constructor. On
 * each appearance it rebuilds its Shell title bar, a three-column grid with the view model's title
 * on the left, then passes the appearance on to the view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelsaTix.Models;
using PelsaTix.ViewModels;
using Xamarin.Essentials;
using PelsaTix.Helpers;

namespace PelsaTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CVListPage : ContentPage
    {
        CVListViewModel _viewModel;

        public CVListPage()
        {
            InitializeComponent();

            // One instance is both the binding source and the field, so OnAppearing acts on the
            // object the XAML binds to.
            BindingContext = _viewModel = new CVListViewModel();
        }

        protected override void OnAppearing()
        {
            SetTitle();
            _viewModel.OnAppearing();
        }

        public void SetTitle()
        {
            Shell.SetTitleView(this, null);

            var grid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Auto)},
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star)},
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Auto)}
                }
            };


            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                grid.HeightRequest = 44;
                grid.VerticalOptions = LayoutOptions.Center;
            }

            // Title is copied, not bound, so a later change shows only after SetTitle runs again,
            // as on the next appearance.
            grid.Children.Add(new Label { Text = _viewModel.Title, VerticalOptions = LayoutOptions.Center, VerticalTextAlignment = TextAlignment.Center, Style = (Style)Application.Current.Resources["HeaderTitle"] }, 0, 0);

            Shell.SetTitleView(this, grid);
        }
    }
}
