/*
 * Backs the settings screen with one async command per action. Most commands only navigate: they
 * push the feedback or FAQ page, go to the login or theme route, open the privacy policy in the
 * browser, or close the top popup. SignOutClick calls the auth service and, when the status it
 * returns is not empty, clears the local session. ClearDataClick empties cached lists in the
 * MonkeyCache barrel, and CountryClick waits for a country popup and stores the choice in the
 * barrel. OnAppearing refreshes LoggedIn, which SignInClick and the view depend on.
 */
using PelsaTix.Helpers;
using PelsaTix.Models;
using PelsaTix.Views;
using PelsaTix.Views.Help;
using MonkeyCache.FileStore;
using Rg.Plugins.Popup.Services;
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using MvvmHelpers.Commands;
using Plugin.StoreReview;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelsaTix.ViewModels
{
    public class SettingViewModel : ViewModelBase
    {
        public AsyncCommand IssueCommand { get; }
        public AsyncCommand FAQCommand { get; }
        public AsyncCommand ReviewCommand { get; }
        public AsyncCommand SignInCommand { get; }
        public AsyncCommand SignOutCommand { get; }
        public AsyncCommand ThemeCommand { get; }
        public AsyncCommand PrivacyPolicyCommand { get; }
        public AsyncCommand ClearDataCommand { get; }
        public AsyncCommand CountryCommand { get; }
        public AsyncCommand CloseCommand { get; }

        public string Email { get; set; }
        public string Msg { get; set; }

        public SettingViewModel()
        {
            // Each command wraps one handler below, and AsyncCommand awaits that handler when the
            // command runs.
            IssueCommand = new AsyncCommand(IssueClick);
            FAQCommand = new AsyncCommand(FAQClick);
            ReviewCommand = new AsyncCommand(ReviewClick);
            PrivacyPolicyCommand = new AsyncCommand(PrivacyPolicyClick);
            SignInCommand = new AsyncCommand(SignInClick);
            SignOutCommand = new AsyncCommand(SignOutClick);
            ThemeCommand = new AsyncCommand(ThemeClick);
            ClearDataCommand = new AsyncCommand(ClearDataClick);
            CountryCommand = new AsyncCommand(CountryClick);
            CloseCommand = new AsyncCommand(CloseClick);
        }

        public void OnAppearing()
        {
            // Refreshes LoggedIn through the base class so SignInClick and bound controls see the
            // current sign-in state.
            CheckLoginStatus();
            base.OnAppearing();
        }

        async Task IssueClick()
        {
            await Application.Current.MainPage.Navigation.PushAsync(new FeedbackPage());
        }

        async Task FAQClick()
        {
            await Application.Current.MainPage.Navigation.PushAsync(new FAQListPage());
        }

        async Task ReviewClick()
        {
            await CrossStoreReview.Current.RequestReview(true);
        }

        async Task SignInClick()
        {
            // Does nothing when already signed in, so the login route is entered only from the
            // signed-out state.
            if (!LoggedIn)
            {
                await Shell.Current.GoToAsync("LoginPage");
            }
        }

        async Task CloseClick()
        {
            // Pops the topmost popup with animation.
            await PopupNavigation.Instance.PopAsync(true);
        }

        async Task SignOutClick()
        {
            // Both ids come from Preferences and are URL-encoded into query parameters a and b;
            // missing keys send empty values.
            string savedClientId = Preferences.Get("clientUserID", string.Empty);
            string clientID = Preferences.Get("clientID", string.Empty);
            string responseUserAuthentication = null;
            string serviceStatus = null;

            var serviceUrl = $"https://www.jobboard.example/services/AuthService.svc/Logoff?a={WebUtility.UrlEncode(clientID)}&b={WebUtility.UrlEncode(savedClientId)}";

            try
            {
                // Makes up to three attempts while no reply has arrived. A non-empty reply is
                // parsed as XML and the text of its root element becomes the status; a reply that
                // is an empty string ends the loop with no status.
                for (int i = 0; (responseUserAuthentication == null) && (i < 3); i++)
                {
                    var webRequest = (HttpWebRequest)WebRequest.Create(serviceUrl);
                    webRequest.Timeout = 30000;
                    responseUserAuthentication = SendRequest(webRequest);

                    if (!string.IsNullOrEmpty(responseUserAuthentication))
                    {
                        serviceStatus = System.Xml.Linq.XDocument.Parse(responseUserAuthentication).Root.Value;
                    }
                }

                // Any non-empty status counts as success, and its content is not inspected
                // further.
                if (!string.IsNullOrEmpty(serviceStatus))
                {
                    //SignOut
                    Barrel.Current.Add(key: "LogStatus", data: "false", expireIn: TimeSpan.FromMinutes(10));
                    // LogStatus is cached as "false" for ten minutes, and authToken and sessionID
                    // are cleared, while clientID and clientUserID stay stored.
                    Preferences.Set("authToken", "");
                    Preferences.Set("sessionID", "");
                    LoggedIn = false;
                }
                else
                {
                    Popup.StartPopup("Sign out failed");
                }
            }
            catch (WebException webEx)
            {
                // A WebException only writes an empty console line: no popup is shown and the
                // local session stays as it was.
                System.Console.WriteLine("");
            }
        }

        async Task ThemeClick()
        {
            await Shell.Current.GoToAsync(nameof(ThemePage));
        }

        async Task PrivacyPolicyClick()
        {
            await Browser.OpenAsync("https://www.jobboard.example/gb/en/content/about/privacy-policy-EEA-2018.htm", BrowserLaunchMode.SystemPreferred);
        }

        async Task ClearDataClick()
        {
            // Empties four cache keys; other barrel entries, such as the country stored by
            // CountryClick, stay in place.
            Barrel.Current.Empty("SavedJobs");
            Barrel.Current.Empty("SearchHistory");
            Barrel.Current.Empty("DataList");
            Barrel.Current.Empty("RecentSearch");

            Popup.StartPopup("App Data Cleared");
        }

        async Task CountryClick()
        {
            // The popup exposes PopupClosedTask, which completes when the popup closes, so this
            // method can await the user's choice.
            var popup = new CountrySelectPage();
            await PopupNavigation.Instance.PushAsync(popup);
            // Waits until the popup closes. Any outcome other than Ok, or a missing country,
            // leaves the setting unchanged.
            var result = await popup.PopupClosedTask;
            if (result != null && result.Item1 == CountrySelectViewModel.EnumOutputType.Ok && result.Item2 != null)
            {
                // Stores the country name and three-letter code with a zero expiry.
                Barrel.Current.Add(key: "countryName", data: result.Item2.CountryName, expireIn: TimeSpan.Zero);
                Barrel.Current.Add(key: "countryCode", data: result.Item2.CountryCode3, expireIn: TimeSpan.Zero);
                Popup.StartPopup("Your search country has been changed to '" + result.Item2.CountryName + "'");
            }
        }
    }
}
