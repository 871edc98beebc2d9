/*
 * Code-behind for a feedback form that creates its view model, makes it the binding context and,
 * on each appearance, calls the view model's OnAppearing and rebuilds the Shell title bar. The
 * email and detail fields each have a focus element and an unfocus element whose visibility the
 * focus handlers swap. Tapping a field waits 200 ms, sets its Show flag and focuses the entry;
 * leaving it empty clears that flag.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Xamarin.Essentials;
using PelsaTix.ViewModels;

namespace PelsaTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FeedbackPage : ContentPage
    {
        readonly FeedbackViewModel _viewModel;
        public FeedbackPage()
        {
            InitializeComponent();

            // The field and the binding context hold the same instance, so the handlers change the
            // object the page is bound to.
            BindingContext = _viewModel = new FeedbackViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            _viewModel.OnAppearing();

            // Runs on every appearance, so the title view is rebuilt each time the page is shown.
            SetTitle();
        }

        private void Email_Unfocused(object sender, FocusEventArgs e)
        {
            // The flag is cleared only when nothing was typed, so an entered email stays shown
            // after focus leaves.
            if (string.IsNullOrEmpty(_viewModel.Email))
            {
                _viewModel.ShowEmail = false;
            }

            // Reverses the swap made in Email_Focused.
            unfocusEmail.IsVisible = true;
            focusEmail.IsVisible = false;
        }

        private async void FocusEmail_Tapped(object sender, EventArgs e)
        {
            //a small delay for visual purposes
            await Task.Delay(200);

            _viewModel.ShowEmail = true;
            Email.Focus();
        }

        private void Detail_Unfocused(object sender, FocusEventArgs e)
        {
            if (string.IsNullOrEmpty(_viewModel.Msg))
            {
                _viewModel.ShowDetail = false;
            }

            unfocusDetail.IsVisible = true;
            focusDetail.IsVisible = false;
        }

        private async void FocusDetail_Tapped(object sender, EventArgs e)
        {
            //a small delay for visual purposes
            await Task.Delay(200);

            _viewModel.ShowDetail = true;
            Detail.Focus();
        }

        private void Email_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only ever sets EmptyEmail to false; clearing the text does not set it back to true
            // here.
            if(Email.Text != "")
            {
                _viewModel.EmptyEmail = false;
            }           
        }

        public void SetTitle()
        {
            // Clears any earlier title view before the new grid is attached.
            Shell.SetTitleView(this, null);

            var titleGrid = new Grid()
            {
                ColumnDefinitions =
                {
                   new ColumnDefinition{Width = new GridLength(2, GridUnitType.Auto)},
                   new ColumnDefinition{Width = new GridLength(2, GridUnitType.Star)},
                   new ColumnDefinition{Width = new GridLength(2, GridUnitType.Auto)},
                }
            };
            // iphone hack
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                // On iOS the grid gets a fixed 44-unit height and is centred vertically.
                titleGrid.HeightRequest = 44;
                titleGrid.VerticalOptions = LayoutOptions.Center;
            }

            // The label goes in column 0, row 0; the star column beside it takes the remaining
            // width.
            titleGrid.Children.Add(new Label
            {
                Text = "Contact Us",
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Style = (Style)Application.Current.Resources["HeaderTitle"]
            }, 0, 0);

            Shell.SetTitleView(this, titleGrid);
        }

        private void Email_Focused(object sender, FocusEventArgs e)
        {
            unfocusEmail.IsVisible = false;
            focusEmail.IsVisible = true;
        }

        private void Detail_Focused(object sender, FocusEventArgs e)
        {
            unfocusDetail.IsVisible = false;
            focusDetail.IsVisible = true;
        }
    }
}
