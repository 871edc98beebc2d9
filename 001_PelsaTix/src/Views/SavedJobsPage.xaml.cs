/*
 * Shows saved jobs through a SavedJobsViewModel that serves as the page's binding context. Each
 * time the page appears, the view model is refreshed and a custom Shell title bar is rebuilt. The
 * title bar holds the view model's title and a "Clear All" tap target that asks for confirmation
 * before clearing saved jobs. DumpsterClick fills the toolbar with two command-bound buttons.
 * Clicking either button empties the toolbar again through Clear.
 */
using PelsaTix.Resources.TextResourcing;
using PelsaTix.ViewModels;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelsaTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SavedJobsPage : ContentPage
    {
        /// <summary>
        /// Held as well as set as BindingContext so that code can call the view model directly,
        /// while string command paths resolve against the same instance.
        /// </summary>
        private SavedJobsViewModel _viewModel;
        public SavedJobsPage()
        {
            InitializeComponent();

            BindingContext = _viewModel = new SavedJobsViewModel();

            ToolBarSetup();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Refreshed before SetTitle because the title label copies _viewModel.Title once when
            // it is built rather than binding to it.
            _viewModel.OnAppearing();
            SetTitle();
        }


        public void ToolBarSetup()
        {
        }

        public void ToolBarSetupAlt()
        {
            var clearAllBtn = new ToolbarItem();
            clearAllBtn.SetBinding(ToolbarItem.CommandProperty, "TrashCancelCommand");


            IconImageSource = new FontImageSource()
            {
                FontFamily = "FAS",
                Glyph = "X"
            };


            // Refers to the same FontImageSource object as the page's IconImageSource, so the
            // theme colour set next applies to both.
            ImageSource imgTest = IconImageSource;

            imgTest.SetAppThemeColor(
        FontImageSource.ColorProperty,
        Color.Black, Color.White);

            clearAllBtn.IconImageSource = imgTest;

            // Clicked runs alongside the bound command and empties the toolbar through Clear.
            clearAllBtn.Clicked += Clear;

            ToolbarItems.Add(clearAllBtn);


            var deleteMany = new ToolbarItem()
            {
                Text = "Delete",
            };

            deleteMany.SetBinding(ToolbarItem.CommandProperty, "DeleteManyCommand");


            deleteMany.Clicked += Clear;


            ToolbarItems.Add(deleteMany);

        }

        public void SetTitle()
        {
            // Removes the previous title view, since SetTitle builds a new grid on every
            // appearance.
            Shell.SetTitleView(this, null);
            // The star-width middle column takes the spare space, pushing the column-2 link to the
            // right edge.
            var grid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Auto) },
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Auto) },
                },
            };

            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                grid.HeightRequest = 44; // Default Navigation Bar height on iOS
                grid.VerticalOptions = LayoutOptions.Center;
            }

            grid.Children.Add(new Label
            {
                Text = _viewModel.Title,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Style = (Style)Xamarin.Forms.Application.Current.Resources["HeaderTitle"]
            }, 0, 0);

            var clearView = new StackLayout
            {
                Spacing = 0,
                Padding = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };

            var Tap = new TapGestureRecognizer();
            Tap.Tapped += ClearClick;

            clearView.GestureRecognizers.Add(Tap);

            clearView.Children.Add(new Label
            {
                Text = "Clear All",
                Margin = 10,
                Style = (Style)Xamarin.Forms.Application.Current.Resources["HeaderLink"],
                HorizontalTextAlignment = TextAlignment.Center,
            });


            grid.Children.Add(clearView, 2, 0);

            // Assign our custom view to shell
            Shell.SetTitleView(this, grid);
        }

        private async void ClearClick(object sender, EventArgs e)
        {
            // With no saved jobs, a tap does nothing and no dialog is shown.
            if (_viewModel.SavedJobs.Count > 0)
            {
                // DisplayAlert returns true only when "Yes" is chosen.
                if (await DisplayAlert("", "Are you sure you want to remove all saved jobs", "Yes", "No"))
                {
                    _viewModel.ClearSavedJobs();
                }
            } 
        }

        public void DumpsterClick(object sender, EventArgs e)
        {
            // Cleared first because ToolBarSetupAlt adds items, so repeated taps would otherwise
            // duplicate buttons.
            ToolbarItems.Clear();
            ToolBarSetupAlt();
        }

        public void Clear(object sender, EventArgs e)
        {
            ToolbarItems.Clear();
            ToolBarSetup();
        }
    }
}
