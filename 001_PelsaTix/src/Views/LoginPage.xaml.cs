/*
 * Code-behind for a sign-in page that binds to a LoginViewModel and wires keyboard and focus
 * events to it. Pressing return in the email entry moves focus to the password entry, and
 * completing the password runs the view model's login command. Focus handlers keep paired focused
 * and unfocused visuals and the placeholders in step with the view model's ShowEmail and
 * ShowPassword flags. Tap handlers toggle password masking between two icons. Each time the page
 * appears it notifies the view model, resets the icons and rebuilds the Shell title view.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using MvvmHelpers.Commands;
using PelsaTix.Resources.Custom;
using PelsaTix.ViewModels;
using PelsaTix.Resources.TextResourcing;

namespace PelsaTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        LoginViewModel _viewModel;
        public LoginPage()
        {
            InitializeComponent();
            // The handlers use this same instance as the binding context, so the ShowEmail and
            // ShowPassword values they set are the ones the XAML bindings read.
            BindingContext = _viewModel = new LoginViewModel();
            Email.Completed += (sender, e) => Password.Focus();
            // Pressing return on the password field runs the same login command the bound view
            // model exposes.
            Password.Completed += (sender, e) => _viewModel.LoginCommand.ExecuteAsync();
            ShowPassword.IsVisible = false;
        }

        /// <summary>
        /// This runs on every appearance, so the title view is rebuilt and the icon pair returns to
        /// its initial state each time the page is shown.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            _viewModel.OnAppearing();
            SetTitle();
            ShowPassword.IsVisible = false;
            HiddenPassword.IsVisible = true;
        }

        #region pass
        /// <summary>
        /// ShowPassword and HiddenPassword work as a pair: each handler leaves exactly one of them
        /// visible, matching whether the entry text is masked.
        /// </summary>
        void ShowPasswordTap(object sender, System.EventArgs e)
        {
            Password.IsPassword = false;
            ShowPassword.IsVisible = true;
            HiddenPassword.IsVisible = false;
        }

        void HidePasswordTap(object sender, System.EventArgs e)
        {
            Password.IsPassword = true;
            ShowPassword.IsVisible = false;
            HiddenPassword.IsVisible = true;
        }
        #endregion

        #region Email
        async void FocusEmail_Tapped(object sender, System.EventArgs e)
        {
            // Tapping the surrounding area focuses the entry after a 200 ms pause, and
            // Email_Focused then updates the visuals.
            await Task.Delay(200);
            Email.Focus();
        }

        /// <summary>
        /// Only an empty value sets ShowEmail back to false and restores the placeholder; a filled
        /// field keeps the true value that Email_Focused set.
        /// </summary>
        void Email_Unfocused(object sender, FocusEventArgs e)
        {
            if (string.IsNullOrEmpty(_viewModel.Email))
            {
                _viewModel.ShowEmail = false;
                Email.Placeholder = "Email Address";
            }
            focusEmail.IsVisible = false;
            unfocusEmail.IsVisible = true;
        }
        #endregion

        #region Password
        async void FocusPassword_Tapped(object sender, System.EventArgs e)
        {
            await Task.Delay(200);
            Password.Focus();
        }

        void Password_Unfocused(object sender, FocusEventArgs e)
        {
            if (string.IsNullOrEmpty(_viewModel.Password))
            {
                _viewModel.ShowPassword = false;
                Password.Placeholder = "Password";
            }
            focusPw.IsVisible = false;
            unfocusPw.IsVisible = true;
        }
        #endregion

        /// <summary>
        /// This is the inverse of Email_Unfocused. ShowEmail becomes true whatever the content, and
        /// only an empty field reverses it on unfocus.
        /// </summary>
        void Email_Focused(object sender, FocusEventArgs e)
        {
            _viewModel.ShowEmail = true;
            Email.Placeholder = "";
            focusEmail.IsVisible = true;
            unfocusEmail.IsVisible = false;
        }

        void Password_Focused(object sender, FocusEventArgs e)
        {
            _viewModel.ShowPassword = true;
            Password.Placeholder = "";
            focusPw.IsVisible = true;
            unfocusPw.IsVisible = false;
        }

        public void SetTitle()
        {
            // OnAppearing calls this on every appearance, so the previous title view is cleared
            // before a new grid replaces it.
            Shell.SetTitleView(this, null);

            var grid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Auto) },
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Auto) }
                }
            };
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                //This is needed because the tittle stretches the height of the navigation bar
                grid.HeightRequest = 44;
                grid.VerticalOptions = LayoutOptions.Center;
            }


            // Only the first of the three columns gets content, so the Star column and the last
            // Auto column stay empty.
            grid.Children.Add(new Label
            {
                Text = "Sign In",
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Style = (Style)Application.Current.Resources["HeaderTitle"]
            }, 0, 0);


            Shell.SetTitleView(this, grid);
        }
    }
}
