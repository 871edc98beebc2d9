/*
 * Shows one FAQ topic: the constructor wraps the topic in a view model that becomes the binding
 * context, and each time the page appears it rebuilds a custom Shell title bar from the view
 * model's title before calling the view model's own OnAppearing.
 */
using PelsaTix.ViewModels;
using com.LanvoTo.FAQService;
using PelsaTix.Resources.TextResourcing;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PancakeView;
using HtmlLabel.Forms.Plugin.Abstractions;

namespace PelsaTix.Views.Help
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FAQItemPage : ContentPage
    {
        private FAQItemViewModel _viewModel;

        public FAQItemPage(FAQTopic topic)
        {
            InitializeComponent();
            BindingContext = _viewModel = new FAQItemViewModel(topic);                     
        }

        protected override void OnAppearing()
        {
            SetTitle();
            _viewModel.OnAppearing();
        }

        public void SetTitle()
        {
            // Clears any title view left from an earlier appearance before a new header is built.
            Shell.SetTitleView(this, null);
            Grid header = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition{Width = new GridLength(2, GridUnitType.Auto)},
                    new ColumnDefinition{Width = new GridLength(2, GridUnitType.Star)},
                    new ColumnDefinition{Width = new GridLength(2, GridUnitType.Auto)}
                }
            };

            // On iOS the header gets a fixed height of 44 and is centred vertically; other
            // platforms keep the grid's default sizing.
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                header.HeightRequest = 44;
                header.VerticalOptions = LayoutOptions.Center;
            }

            // The title label goes in the first, auto-sized column at row 0, while the other two
            // columns stay empty.
            header.Children.Add(new Label
            {
                Text = _viewModel.Title,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Style = (Style) Application.Current.Resources["HeaderTitle"]
            }, 0, 0);
            
            Shell.SetTitleView(this, header);
        }
    }
}
