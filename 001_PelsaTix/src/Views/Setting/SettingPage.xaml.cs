/*
 * Popup page that lets the user pick the app theme with radio buttons and wipe cached app data.
 * The constructor checks the radio button that matches the stored theme. OnAppearing then sets the
 * loaded flag, so later checked changes count as user choices, which store the new theme and apply
 * it. The clear button empties four cache keys and one preference, then shows a confirmation
 * popup.
 */
using System;
using PelsaTix.Helpers;
using PelsaTix.ViewModels;
using MonkeyCache.FileStore;
using Rg.Plugins.Popup.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelsaTix.Views.Setting
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingPage : PopupPage
    {
        SettingViewModel _viewModel;
        /// <summary>
        /// Stays false until OnAppearing, so the constructor's initial IsChecked assignment does
        /// not rewrite or reapply the theme.
        /// </summary>
        private bool loaded = false;

        public SettingPage()
        {
            InitializeComponent();
            BindingContext = _viewModel = new SettingViewModel();

            switch (Settings.Theme)
            {
                case TheThemeSetting.System:
                    RadioButtonSystem.IsChecked = true;
                    break;
                case TheThemeSetting.Light:
                    RadioButtonLight.IsChecked = true;
                    break;
                case TheThemeSetting.Dark:
                    RadioButtonDark.IsChecked = true;
                    break;
            }

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _viewModel.OnAppearing();
            loaded = true;
        }

        void RadioButton_CheckedChanged(System.Object sender, Xamarin.Forms.CheckedChangedEventArgs e)
        {
            if (!loaded)
                return;

            // Unchecking the previous button also raises this event, so only the newly checked one
            // is handled.
            if (!e.Value)
                return;

            var span = (sender as RadioButton)?.Value as string;
            if (string.IsNullOrWhiteSpace(span))
                return;

            switch (span)
            {
                case "System":
                    Settings.Theme = TheThemeSetting.System;
                    break;
                case "Light":
                    Settings.Theme = TheThemeSetting.Light;
                    break;
                case "Dark":
                    Settings.Theme = TheThemeSetting.Dark;
                    break;
            }

            // Runs even when the value matched no case, which reapplies the current theme.
            TheTheme.SetTheme();
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            Barrel.Current.Empty(key: "SavedJobs");
            Barrel.Current.Empty(key: "SearchHistory");
            Barrel.Current.Empty(key: "DataList");
            Barrel.Current.Empty(key: "RecentSearch");
            Preferences.Clear("lastUsedEmail");
            Popup.StartPopup("App Data Cleared");
        }
    }
}
