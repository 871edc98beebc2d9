/*
 * Runs a job-search form with keyword, job title and location entries, all bound to a
 * HomeViewModel created in the constructor. Pressing Completed moves focus from keywords to job
 * title to location, and Completed on location starts the search. Focus and unfocus handlers swap
 * each field's focused and unfocused visuals and set the view model's show-textbox flags. A field
 * whose text is empty is hidden again when it loses focus. On Android, keyboard IME options are
 * applied at construction and again on every appearance.
 */
using PelsaTix.Resources;
using PelsaTix.Resources.Custom;
using PelsaTix.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;
using Android = Xamarin.Forms.PlatformConfiguration.Android;
using Enum = System.Enum;

namespace PelsaTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : ContentPage
    {
        #region Variables

        HomeViewModel _viewModel;

        #endregion

        

        public HomePage()
        {
            InitializeComponent();

            BindingContext = _viewModel = new HomeViewModel();
            // Each recent-search item is built by LoadDataTemplate, and the template receives this
            // page through parentValues.
            BindableLayout.SetItemTemplate(recentSearches, new DataTemplate(new RecentSearchTemplate { parentValues = new object[] { this } }.LoadDataTemplate));

            #region Entry Fields Implementation

            NewKeywords.Completed += delegate
            {
                NewJobTitle.Focus();
            };

            NewJobTitle.Completed += delegate
            {
                NewLoc.Focus();
            };

            NewLoc.Completed += delegate
            {
                // The search starts only while OpenSearch is false, and its task is not awaited,
                // so the handler returns before the search finishes.
                if (!_viewModel.OpenSearch)
                    _viewModel.SearchCommand.ExecuteAsync();
            };

            #endregion

            SetKeyboardPrefs();
        }

        /// <summary>
        /// Only on Android, after a 500 ms wait, sets the Go action on the keyword and job title
        /// keyboards; location keeps its default. Because this is async void, callers continue
        /// before the options are set.
        /// </summary>
        public async void SetKeyboardPrefs()
        {
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                await Task.Delay(500);
                var flag = ImeFlags.Go;
                NewKeywords.On<Android>().SetImeOptions(flag);
                NewJobTitle.On<Android>().SetImeOptions(flag);
            }
        }

        protected override void OnAppearing() {
            base.OnAppearing();
            _viewModel.OnAppearing();
            // IME options are set again each time the page appears, not only when it is
            // constructed.
            SetKeyboardPrefs();
        }

        #region Event Hndlers

        private async void FocusKeyword_Tapped(object sender, EventArgs e)
        {
            // After a 200 ms wait, the flag is set before Focus so the entry is shown when focus
            // is requested.
            await Task.Delay(200);
            _viewModel.ShowKwdTxtbox = true;
            NewKeywords.Focus();
        }

        private async void FocusLocation_Tapped(object sender, EventArgs e)
        {
            await Task.Delay(200);
            _viewModel.ShowLocTxtbox = true;
            NewLoc.Focus();
        }

        private async void FocusJobTitle_Tapped(object sender, EventArgs e)
        {
            await Task.Delay(200);
            _viewModel.ShowJTitleTxtbox = true;
            NewJobTitle.Focus();
        }

        private void NewKeywords_Unfocused(object sender, FocusEventArgs e)
        {
            // Null or empty text collapses the textbox; typed text keeps it visible.
            if (string.IsNullOrEmpty(_viewModel.Keywords))
                _viewModel.ShowKwdTxtbox = false;

            unfocusKwd.IsVisible = true;
            focusKwd.IsVisible = false;
        }

        private void NewJobTitle_Unfocused(object sender, FocusEventArgs e)
        {
            if (string.IsNullOrEmpty(_viewModel.JobTitle))
                _viewModel.ShowJTitleTxtbox = false;

            unfocusJobT.IsVisible = true;
            focusJobT.IsVisible = false;
        }

        private void NewLoc_Unfocused(object sender, FocusEventArgs e)
        {
            if (string.IsNullOrEmpty(_viewModel.Location))
                _viewModel.ShowLocTxtbox = false;

            unfocusLoc.IsVisible = true;
            focusLoc.IsVisible = false;
        }

        private void NewKeywords_Focused(object sender, FocusEventArgs e)
        {
            // Mirrors the unfocus handler, and keeps the textbox shown even when focus comes from
            // Completed rather than a tap.
            unfocusKwd.IsVisible = false;
            focusKwd.IsVisible = true;
            _viewModel.ShowKwdTxtbox = true;
        }

        private void NewJobTitle_Focused(object sender, FocusEventArgs e)
        {
            unfocusJobT.IsVisible = false;
            focusJobT.IsVisible = true;
            _viewModel.ShowJTitleTxtbox = true;
        }

        private void NewLoc_Focused(object sender, FocusEventArgs e)
        {
            unfocusLoc.IsVisible = false;
            focusLoc.IsVisible = true;
            _viewModel.ShowLocTxtbox = true;
        }

        #endregion
    }
}
