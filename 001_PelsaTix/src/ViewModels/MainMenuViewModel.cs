/*
 * Backs the main menu: page navigation, links opened in the system browser, store review, sign-out
 * and clearing cached data. OnAppearing refreshes login state through the base class and fills the
 * country and email labels from the cache and Preferences. SignOutClick sends the encrypted email
 * and client ID that the login view model saved, and on success blanks the stored session and sets
 * LoggedIn to false. Clearing data touches only four cache keys and leaves login state in place.
 */
using PelsaTix.Helpers;
using PelsaTix.Views;
using PelsaTix.Views.Help;
using Plugin.StoreReview;
using System;
using System.Net;
using System.Threading.Tasks;
using System.Xml.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using MonkeyCache.FileStore;
using MvvmHelpers.Commands;
using MvvmHelpers;

namespace PelsaTix.ViewModels
{
    public class MainMenuViewModel : ViewModelBase
    {
        public string Email { get; set; }
        public string Msg { get; set; }

        public AsyncCommand IssueCommand { get; }
        public AsyncCommand FAQCommand { get; }
        public AsyncCommand ReviewCommand { get; }
        public AsyncCommand SignInCommand { get; }
        public AsyncCommand SignOutCommand { get; }
        public AsyncCommand ThemeCommand { get; }
        public AsyncCommand PrivacyPolicyCommand { get; }
        public AsyncCommand TermsConditionsCommand { get; }
        public AsyncCommand ClearDataCommand { get; }
        public AsyncCommand CountryCommand { get; }
        public AsyncCommand SettingsCommand { get; }

        string _countryTxt;
        public string CountryTxt
        {
            get => _countryTxt;
            set
            {
                _countryTxt = value;
                OnPropertyChanged("CountryTxt");
            }
        }

        string _emailTxt;
        public string EmailTxt
        {
            get => _emailTxt;
            set
            {
                _emailTxt = value;
                OnPropertyChanged("EmailTxt");
            }
        }

        string _versionTxt;
        public string VersionTxt
        {
            get => _versionTxt;
            set
            {
                _versionTxt = value;
                OnPropertyChanged("VersionTxt");
            }
        }

        bool _canRate;
        public bool CanRate
        {
            get => _canRate;
            set
            {
                _canRate = value;
                OnPropertyChanged("CanRate");
            }
        }

        public MainMenuViewModel()
        {
            IssueCommand = new AsyncCommand(IssueClick);
            FAQCommand = new AsyncCommand(FAQClick);
            ReviewCommand = new AsyncCommand(ReviewClick);
            PrivacyPolicyCommand = new AsyncCommand(PrivacyPolicyClick);
            TermsConditionsCommand = new AsyncCommand(TermsConditionsClick);
            SignInCommand = new AsyncCommand(SignInClick);
            SignOutCommand = new AsyncCommand(SignOutClick);
            ThemeCommand = new AsyncCommand(ThemeClick);
            ClearDataCommand = new AsyncCommand(ClearDataClick);
            CountryCommand = new AsyncCommand(CountryClick);
            SettingsCommand = new AsyncCommand(SettingsClick);

            // Set once here; OnAppearing does not refresh it.
            VersionTxt = $"Version {VersionTracking.CurrentVersion}";
        }

        public void OnAppearing()
        {
            CheckLoginStatus();

            // Country comes from the cache, and email comes from Preferences, defaulting to an
            // empty string when none was saved.
            CountryTxt = Barrel.Current.Get<string>("countryName");
            EmailTxt = Preferences.Get("lastUsedEmail", "");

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
            // Goes to the login route only when not already signed in; otherwise the tap does
            // nothing.
            if (LoggedIn == false)
            {
                await Shell.Current.GoToAsync("LoginPage");
            }
        }

        void CheckCanRate()
        {

            var version = DeviceInfo.VersionString;
            // The major version is the text before the first dot. On iOS a version with no dot, or
            // with a leading dot, counts as 0, so rating needs a major above 13: "14.2" gives 14
            // and enables it, while "13.7" disables it.
            int pos = version.IndexOf(".");
            int parts = int.Parse((pos > 0) ? version.Substring(0, pos) : "0");


            if (Device.RuntimePlatform == Device.iOS)
            {
                if (parts > 13)
                {
                    CanRate = true;
                }
                else
                {
                    CanRate = false;
                }

            }
            else
            if (Device.RuntimePlatform == Device.Android)
            {
                // Android instead parses the whole string when there is no dot, so "10" gives 10.
                // A major above 5 enables rating, so "6.0" enables it and "5.1" does not;
                // int.Parse throws FormatException on a non-numeric major.
                int major = int.Parse((pos > 0) ? version.Substring(0, pos) : version);

                if (major > 5)
                {
                    CanRate = true;
                }
                else
                {
                    CanRate = false;
                }

            }
        }

        async Task SignOutClick()
        {
            string encryptedEmail = Preferences.Get("clientUserID", string.Empty);
            string client = Preferences.Get("clientID", string.Empty);

            string responseData = null;
            string responseString = null;
            // Sign-out sends the same a and b values the login request used, retrying up to three
            // times until a non-null reply arrives.
            string URL = $"https://www.vacancyhub.example/services/AuthService.svc/Logoff?a={WebUtility.UrlEncode(client)}&b={WebUtility.UrlEncode(encryptedEmail)}";

            try
            {
                //logoff
                int i = 0;
                while (responseData == null && i < 3)
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(URL);
                    request.Timeout = 30000;
                    responseData = SendRequest(request);
                    i++;

                    if (!String.IsNullOrEmpty(responseData))
                    {
                        responseString = XDocument.Parse(responseData).Root.Value;
                    }
                }

                // Success needs a non-empty root value; then LogStatus becomes "false" for ten
                // minutes and the auth token and session ID are blanked in Preferences.
                if (!String.IsNullOrEmpty(responseString))
                {
                    Barrel.Current.Add(key: "LogStatus", data: "false", expireIn: TimeSpan.FromMinutes(10));
                    Preferences.Set("authToken", "");
                    Preferences.Set("sessionID", "");
                    LoggedIn = false;
                    return;
                }

                // Reached when every attempt returned null or the reply's root value was empty.
                Popup.StartPopup("Sign out failed");
            }
            catch (WebException walla)
            {
                // A network failure writes an empty line and shows no popup, leaving login state
                // unchanged; an XmlException from parsing is not caught in this method.
                Console.WriteLine("");
            }
        }

        async Task ThemeClick()
        {
            await Shell.Current.GoToAsync("ThemePage");
        }

        async Task PrivacyPolicyClick()
        {
            await Browser.OpenAsync("https://www.vacancyhub.example/PolicyView.aspx?t=pp", BrowserLaunchMode.SystemPreferred);
        }

        async Task TermsConditionsClick()
        {
            await Browser.OpenAsync("https://www.vacancyhub.example/PolicyView.aspx?t=wt", BrowserLaunchMode.SystemPreferred);
        }

        async Task ClearDataClick()
        {
            // Only these four cache keys are removed; login entries in the cache and in
            // Preferences are kept.
            Barrel.Current.Empty("SavedJobs");
            Barrel.Current.Empty("SearchHistory");
            Barrel.Current.Empty("DataList");
            Barrel.Current.Empty("RecentSearch");
            Popup.StartPopup("App Data Cleared");
        }

        async Task CountryClick()
        {
            await Shell.Current.GoToAsync("CountryPage");
        }

        async Task SettingsClick()
        {
            await Shell.Current.GoToAsync("SettingsPage");
        }

    }
}
