/*
 * Shows a job application's CV choice in a page bound to an AnswerCVViewModel built from the
 * passed model, and on each appearance rebuilds a custom Shell title bar from the view model's
 * title before notifying the view model.
 */
using PelsaTix.Models;
using PelsaTix.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelsaTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CVSelectPage : ContentPage
    {
        AnswerCVViewModel _viewModel = default!;

        public CVSelectPage(JobApplyModel model)
        {
            InitializeComponent();
            // One instance serves both as the binding source and as the field SetTitle reads.
            BindingContext = _viewModel = new AnswerCVViewModel(model);
        }

        protected override void OnAppearing()
        {
            // The title is built before the view model's OnAppearing runs, so it shows Title as it
            // stood before that call.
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
                        new ColumnDefinition { Width = new GridLength(2, GridUnitType.Auto)},
                    }
            };

            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                grid.HeightRequest = 44;
                grid.VerticalOptions = LayoutOptions.Center;
            }

            // Only column 0 gets content, and the HeaderTitle style must exist in application
            // resources.
            grid.Children.Add(new Label
            {
                Text = _viewModel.Title,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Style = (Style)Application.Current.Resources["HeaderTitle"]
            }, 0, 0);

            Shell.SetTitleView(this, grid);
        }
    }
}
