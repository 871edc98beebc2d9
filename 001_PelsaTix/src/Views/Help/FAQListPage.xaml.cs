/*
 * Shows the Help FAQ page, bound to an FAQ list view model that is refreshed each time the page
 * appears, and replaces the Shell title bar with a grid-based "Help" header.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelsaTix.Models;
using PelsaTix.ViewModels;
using Xamarin.Essentials;
using Xamarin.CommunityToolkit.Extensions;

namespace PelsaTix.Views.Help
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FAQListPage : ContentPage
    {
        FAQListViewModel _viewModel;

        public FAQListPage()
        {
            InitializeComponent();
            // The same instance is kept in the field so OnAppearing calls the view model the page
            // is bound to.
            BindingContext = _viewModel = new FAQListViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, not just the first, before the title is rebuilt.
            _viewModel.OnAppearing();

            SetTitle();
        }

        public void SetTitle()
        {
            // Because SetTitle runs on every appearance, the old title view is cleared before a
            // new grid replaces it.
            Shell.SetTitleView(this, null);

            Grid skillGrid = new Grid
            {
                ColumnDefinitions = {
                    new ColumnDefinition { Width = new GridLength( 2, GridUnitType.Star ) },
                    new ColumnDefinition { Width = new GridLength( 2, GridUnitType.Auto ) },
                    new ColumnDefinition { Width = new GridLength( 2, GridUnitType.Star ) },
                }
            };

            //REMOVE EXTRA AREA UNDERNEATH TITLE       
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                skillGrid.HeightRequest = 44;
                skillGrid.VerticalOptions = LayoutOptions.Center;
            }

            // The label goes into column 0, the left star column; the indexer throws if
            // "HeaderTitle" is missing from application resources.
            skillGrid.Children.Add(new Label
            {
                Text = "Help",
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Style = (Style)Application.Current.Resources["HeaderTitle"]
            }, 0, 0);

            Shell.SetTitleView(this, skillGrid);
        }
    }
}
