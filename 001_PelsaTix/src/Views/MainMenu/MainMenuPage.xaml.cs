/*
 * Shows the main menu page, bound to a new MainMenuViewModel. Each time the page appears, it tells
 * the view model and then rebuilds a custom Shell title bar. The title bar is a three-column grid
 * holding an "Options" label.
 */
using PelsaTix.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace PelsaTix.Views.MainMenu
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainMenuPage : ContentPage
    {
        MainMenuViewModel _viewModel;
        public MainMenuPage()
        {
            InitializeComponent();
            // The same instance is both the binding context and the field, so OnAppearing can call
            // it directly.
            BindingContext = _viewModel = new MainMenuViewModel();
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
            _viewModel.OnAppearing();
            SetTitle();
        }

        public void SetTitle()
        { 
            // SetTitle runs on every appearance, so the old title view is cleared before a fresh
            // grid replaces it.
            Shell.SetTitleView(this, null);

            var grid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Auto) },
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Auto)  },
                }
            };

            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                grid.HeightRequest = 44;
                grid.VerticalOptions = LayoutOptions.Center;
            }

            var titleLabel = new Label()
            {
                Text = "Options",
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Style = (Style)Xamarin.Forms.Application.Current.Resources["HeaderTitle"],
            };

            // The label sits in the first Auto column. The empty Star column takes the remaining
            // width, which keeps the label at the left.
            grid.Children.Add(titleLabel, 0, 0);

            Shell.SetTitleView(this, grid);
        }
    }
}
