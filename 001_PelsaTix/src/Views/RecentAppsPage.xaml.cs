/*
 * Builds this page's view model as its binding context, and on each appearance rebuilds a custom
 * Shell title bar showing the view model's title before running the view model's own appearing
 * logic.
 */
using PelsaTix.Models;
using PelsaTix.Resources.TextResourcing;
using PelsaTix.ViewModels;
using MvvmHelpers;
using MvvmHelpers.Commands;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelsaTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecentAppsPage : ContentPage
    {
        RecentAppsViewModel _viewModel;

        public RecentAppsPage()
        {
            InitializeComponent();

            BindingContext = _viewModel = new RecentAppsViewModel();
        }

        protected override void OnAppearing()
        {
            // The title is built before the view model's OnAppearing runs, and the label's text is
            // copied rather than bound, so later changes to Title won't show until the page
            // appears again.
            SetTitle();
            _viewModel.OnAppearing();
        }

        public void SetTitle()
        {
            Shell.SetTitleView(this, null);

            var container = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition {Width = new GridLength(2, GridUnitType.Auto)},
                    new ColumnDefinition {Width = new GridLength(2, GridUnitType.Star)},
                    new ColumnDefinition {Width = new GridLength(2, GridUnitType.Auto)}
                }
            };


            // Only iOS gets the fixed 44-unit height and centering; other platforms keep the
            // grid's default sizing.
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                container.HeightRequest = 44;
                container.VerticalOptions = LayoutOptions.Center;
            }

            // The label sits in column 0, an Auto column sized to its text. The "HeaderTitle"
            // style must exist in the application resources, or this lookup throws.
            container.Children.Add(new Label()
            {
                Text = _viewModel.Title,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Style = (Style) Application.Current.Resources["HeaderTitle"]
            }, 0,0);


            Shell.SetTitleView(this, container);
        }
    }
}
