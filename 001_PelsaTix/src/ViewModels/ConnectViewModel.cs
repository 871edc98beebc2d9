/*
 * Fills the account dashboard with counts and sends its buttons to other pages. OnAppearing
 * refreshes the login state and then calls GetCounts. GetCounts sets the saved-job and
 * search-history counts from the local MonkeyCache barrel and, for a logged-in user, starts three
 * signed requests for applications, CVs and saved searches. The network methods are async void and
 * are not awaited, so their counts can arrive after OnAppearing has cleared IsBusy; a failed
 * request leaves its count at "0". Navigation commands use Shell routes or push pages, several of
 * them after checking LoggedIn or IsNotConnected.
 */
using PelsaTix.Models;
using PelsaTix.Views;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Collections.Generic;
using System.Text;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Xamarin.Forms;
using MvvmHelpers.Commands;
using CT = Xamarin.CommunityToolkit.Effects;
using Xamarin.Essentials;
using com.lanvoto.SavedSearchService;
using com.lanvoto.JobAppService;
using PelsaTix.Helpers;

namespace PelsaTix.ViewModels
{
    public class ConnectViewModel : ViewModelBase
    {
        private string loggedInTxt;

        /// <summary>
        /// The counts are kept as strings, set from ToString on each refresh, and all start at "0"
        /// in the constructor.
        /// </summary>
        private string _savedJobCount;
        private string _searchHistoryCount;
        private string _appCount;
        private string _cvCount;
        private string _savedSearchCount;
        private string _notifCount;

        public AsyncCommand LoginCommand { get; }
        public AsyncCommand SettingsCommand { get; }
        public AsyncCommand FeedbkackCommand { get; }
        public AsyncCommand SavedJobsCommand { get; }
        public AsyncCommand SavedSearchesCustomCommand { get; }
        public AsyncCommand NotifCommand { get; }
        public AsyncCommand SearchHistoryCommand { get; }
        public AsyncCommand CVListCommand { get; }
        public AsyncCommand RecentAppsCommand { get; }
        public AsyncCommand MainMenuCommand { get; }
        public AsyncCommand TryAgainCommand { get; }

        /// <summary>
        /// Holds the last used email while logged in and an empty string otherwise; it is reset on
        /// every OnAppearing.
        /// </summary>
        public string LoggedInTxt
        {
            get { return loggedInTxt; }
            set
            {
                loggedInTxt = value;
                OnPropertyChanged();
            }
        }

        public string SavedJobCount
        {
            get 
            { 
                return _savedJobCount;
            }
            set
            { 
                _savedJobCount = value; 
                OnPropertyChanged(); 
            }
        }

        public string SearchHistoryCount
        {
            get 
            { 
                return _searchHistoryCount;
            }
            set
            { 
                _searchHistoryCount = value; 
                OnPropertyChanged(); 
            }
        }

        public string AppCount
        {
            get 
            { 
                return _appCount;
            }
            set
            { 
                _appCount = value; 
                OnPropertyChanged(); 
            }
        }

        public string CVCount
        {
            get 
            { 
                return _cvCount;
            }
            set
            { 
                _cvCount = value; 
                OnPropertyChanged(); 
            }
        }        
        
        public string SavedSearchCount
        {
            get 
            { 
                return _savedSearchCount;
            }
            set
            { 
                _savedSearchCount = value; 
                OnPropertyChanged(); 
            }
        }

        public string NotifCount
        {
            get 
            { 
                return _notifCount;
            }
            set
            { 
                _notifCount = value; 
                OnPropertyChanged(); 
            }
        }

        public ConnectViewModel()
        {
            LoginCommand = new AsyncCommand(OnLoginClicked);
            SettingsCommand = new AsyncCommand(OnSettingsClicked);

            SavedJobsCommand = new AsyncCommand(OnSavedJobsClicked);
            SavedSearchesCustomCommand = new AsyncCommand(OnSavedSearchesCustomClicked);
            NotifCommand = new AsyncCommand(OnNotifClicked);
            SearchHistoryCommand = new AsyncCommand(SearchHistoryClicked);
            CVListCommand = new AsyncCommand(CVListClicked);
            RecentAppsCommand = new AsyncCommand(RecentAppsClicked);
            MainMenuCommand = new AsyncCommand(MainMenuClick);
            TryAgainCommand = new AsyncCommand(TryAgainClick);

            // A chained assignment sets all six counts to "0", so the page has values before the
            // first OnAppearing finishes.
            SavedJobCount = SearchHistoryCount = AppCount = CVCount = SavedSearchCount = NotifCount = "0";
        }

        public async void OnAppearing()
        {
            IsBusy = true;

            // LoggedIn must be refreshed before GetCounts, which reads it to decide whether to
            // start the network requests.
            CheckLoginStatus();

            await GetCounts();

            if (LoggedIn)
            {
                // The shown email comes from the "lastUsedEmail" preference, with an empty string
                // when none is stored.
                var email = Preferences.Get("lastUsedEmail", "");

                LoggedInTxt = email;
            }
            else 
            { 
                LoggedInTxt = "";
            }

            await Task.Delay(100);

            base.OnAppearing();

            // IsBusy is cleared here even though the network counts may still be loading.
            IsBusy = false;
        }

        private async Task GetCounts()
        {
            // These two read local storage and contain no await, so they finish before GetCounts
            // continues even though they are async void.
            GetSavedJobCount();
            GetSearchHistoryCount();

            // The remote counts are reset on each refresh, so a logged-out user or a failed
            // request shows "0" rather than a value left from an earlier appearance.
            SavedSearchCount = NotifCount = CVCount = AppCount = "0";

            if (LoggedIn)
            {
                // These start without being awaited. Each sets its own property when its reply
                // arrives, in whatever order the replies come back.
                GetAppCount();
                GetCVCount();
                GetSavedSearches();
            }
        }

        private async Task OnLoginClicked()
        {
            // The login page opens only for a logged-out user; otherwise the tap does nothing.
            if (!LoggedIn)
                await Shell.Current.GoToAsync("LoginPage");
        }

        private async Task OnSettingsClicked()
        {
            await Shell.Current.GoToAsync("SettingsPage");
        }

        private async Task OnSavedJobsClicked()
        {
            await Shell.Current.GoToAsync("SavedJobsPage");
        }

        private async Task OnSavedSearchesCustomClicked()
        {
            // Saved searches and notifications push the same SavedSearchesCustomTab page,
            // differing only in the flag passed to it. Both do nothing when logged out.
            if (LoggedIn)
                 await Application.Current.MainPage.Navigation.PushAsync(new SavedSearchesCustomTab(true));
        }

        private async Task OnNotifClicked()
        {
            if (LoggedIn)
                await Application.Current.MainPage.Navigation.PushAsync(new SavedSearchesCustomTab(false));
        }

        private async Task SearchHistoryClicked()
        {
            await Shell.Current.GoToAsync("SearchHistoryPage");
        }

        private async Task CVListClicked()
        {
            await Shell.Current.GoToAsync("CVListPage");
        }

        private async Task RecentAppsClicked()
        {
            await Shell.Current.GoToAsync("RecentAppsPage");
        }

        private async Task MainMenuClick()
        {
            // The main menu opens only when IsNotConnected is false; otherwise the no-internet
            // popup is shown instead.
            if (!IsNotConnected)
                await Application.Current.MainPage.Navigation.PushAsync(new Views.MainMenu.MainMenuPage());
            else ShowNoInternetPop();
        }

        private async Task TryAgainClick()
        {
            // Only full Internet access counts as connected, so Unknown, None, Local or
            // ConstrainedInternet all leave IsNotConnected true.
            IsNotConnected = Connectivity.NetworkAccess != NetworkAccess.Internet;
        }

        private async void GetSavedJobCount()
        {
            var results = new List<SavedJobModel>();

            // Saved jobs sit in the barrel as one string under "SavedJobs", read back as
            // DataContract XML for a List<SavedJobModel>. A missing key gives "0"; a present key
            // is deserialized in full just to count its entries.
            if (MonkeyCache.FileStore.Barrel.Current.Exists("SavedJobs"))
            {
                var reply = MonkeyCache.FileStore.Barrel.Current.Get<string>("SavedJobs");

                using (MemoryStream memStream = new MemoryStream(new UTF8Encoding().GetBytes(reply)))
                {
                    var deserializer = new DataContractSerializer(typeof(List<SavedJobModel>));

                    results = (List<SavedJobModel>)deserializer.ReadObject(memStream);
                }

                SavedJobCount = results.Count().ToString();
            }
            else
            {
                SavedJobCount = "0";
            }
        }

        private async void GetSearchHistoryCount()
        {
            var results = new List<SearchHistoryModel>();

            // Same pattern as the saved-job count, using the "SearchHistory" key and
            // SearchHistoryModel.
            if (MonkeyCache.FileStore.Barrel.Current.Exists("SearchHistory"))
            {
                var reply = MonkeyCache.FileStore.Barrel.Current.Get<string>("SearchHistory");

                using (MemoryStream memStream = new MemoryStream(new UTF8Encoding().GetBytes(reply)))
                {
                    var deserializer = new DataContractSerializer(typeof(List<SearchHistoryModel>));

                    results = (List<SearchHistoryModel>)deserializer.ReadObject(memStream);
                }

                SearchHistoryCount = results.Count().ToString();
            }
            else
            {
                SearchHistoryCount = "0";
            }
        }

        /// <summary>
        /// Asks the job application service for recent applications and sets AppCount to the length
        /// of the returned array.
        /// </summary>
        public async void GetAppCount()
        {
            string signatureBase64 = null;
            string sessionID = Preferences.Get("sessionID", string.Empty);
            string clientID = Preferences.Get("clientID", string.Empty);
            string authToken = Preferences.Get("authToken", string.Empty);

            // The nonce size follows the session ID length. The signature is Base64 of SHA-256
            // over the session ID plus the upper-cased nonce, with that nonce appended, and the
            // header joins it to the auth token with a colon.
            byte[] bytes = new byte[sessionID.Length];

            var rng = new RNGCryptoServiceProvider();

            rng.GetBytes(bytes);
            var nonceBase64 = Convert.ToBase64String(bytes).ToUpper();

            using (SHA256Managed sha256 = new SHA256Managed())
            {
                var sessionIDandNonce = sessionID + nonceBase64;

                signatureBase64 = Convert.ToBase64String(sha256.ComputeHash(System.Text.Encoding.Default.GetBytes(sessionIDandNonce))) + nonceBase64;
            }

            var xJsAuth = string.Format("{0}:{1}", signatureBase64, authToken);

            String fetchData = null;

            var url = string.Format("https://www.careers-portal.example/services/JobAppService.svc" + "/RecentApply");

            try
            {
                // Each attempt runs the synchronous SendRequest on the thread pool and awaits it,
                // so the calling thread is not held. A null result triggers another try, up to
                // three in all.
                for (var i = 0; fetchData == null && i < 3; ++i)
                {
                    var request = (HttpWebRequest)WebRequest.Create(url);

                    request.Headers.Add("x-jsclient", clientID);
                    request.Headers.Add("x-jsauth", xJsAuth);
                    request.Timeout = 30 * 1000;

                    fetchData = await Task.Run(() => SendRequest(request));
                }

                // A null or empty reply, or an exception caught below, leaves AppCount at the "0"
                // set by GetCounts.
                if (!string.IsNullOrEmpty(fetchData))
                {
                    AppItem[] response;

                    using (MemoryStream memStream = new MemoryStream(new UTF8Encoding().GetBytes(fetchData)))
                    {
                        var deserializer = new DataContractSerializer(typeof(AppItem[]));

                        response = (AppItem[])deserializer.ReadObject(memStream);
                    }

                    var items = response.ToList<AppItem>();

                    AppCount = items.Count.ToString();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("");
            }
        }

        /// <summary>
        /// Queries the same CV list endpoint as the CV page and sets CVCount to the array length.
        /// Unlike that page, which skips null entries, this counts every entry.
        /// </summary>
        public async void GetCVCount()
        {
            string signatureBase64 = null;
            string sessionID = Preferences.Get("sessionID", string.Empty);
            string clientID = Preferences.Get("clientID", string.Empty);
            string authToken = Preferences.Get("authToken", string.Empty);

            byte[] bytes = new byte[sessionID.Length];

            var rng = new RNGCryptoServiceProvider();

            rng.GetBytes(bytes);
            var nonceBase64 = Convert.ToBase64String(bytes).ToUpper();

            using (SHA256Managed sha256 = new SHA256Managed())
            {
                var sessionIDandNonce = sessionID + nonceBase64;

                signatureBase64 = Convert.ToBase64String(sha256.ComputeHash(System.Text.Encoding.Default.GetBytes(sessionIDandNonce))) + nonceBase64;
            }

            var xJsAuth = string.Format("{0}:{1}", signatureBase64, authToken);

            String fetchData = null;

            var url = string.Format("https://www.careers-portal.example/services/CVService.svc" + "/List");

            try
            {
                for (var i = 0; fetchData == null && i < 3; ++i)
                {
                    var request = (HttpWebRequest)WebRequest.Create(url);

                    request.Headers.Add("x-jsclient", clientID);
                    request.Headers.Add("x-jsauth", xJsAuth);
                    request.Timeout = 30 * 1000;

                    fetchData = await Task.Run(() => SendRequest(request));
                }

                if (!string.IsNullOrEmpty(fetchData))
                {
                    CVItem[] response;

                    using (MemoryStream memStream = new MemoryStream(new UTF8Encoding().GetBytes(fetchData)))
                    {
                        var deserializer = new DataContractSerializer(typeof(CVItem[]));

                        response = (CVItem[])deserializer.ReadObject(memStream);
                    }

                    var items = response.ToList<CVItem>();

                    CVCount = items.Count.ToString();
                }
            }
            catch(Exception ex)
            {

            }
        }
  
        /// <summary>
        /// Here the signature is built inside the try, so a failure while reading preferences or
        /// hashing is also caught and logged rather than leaving the async void method.
        /// </summary>
        public async void GetSavedSearches()
        {
            String fetchData = null;

            try
            {
                string signatureBase64 = null;
                string sessionID = Preferences.Get("sessionID", string.Empty);
                string clientID = Preferences.Get("clientID", string.Empty);
                string authToken = Preferences.Get("authToken", string.Empty);

                byte[] bytes = new byte[sessionID.Length];

                var rng = new RNGCryptoServiceProvider();

                rng.GetBytes(bytes);
                var nonceBase64 = Convert.ToBase64String(bytes).ToUpper();

                using (SHA256Managed sha256 = new SHA256Managed())
                {
                    var sessionIDandNonce = sessionID + nonceBase64;

                    signatureBase64 = Convert.ToBase64String(sha256.ComputeHash(System.Text.Encoding.Default.GetBytes(sessionIDandNonce))) + nonceBase64;
                }

                var xJsAuth = string.Format("{0}:{1}", signatureBase64, authToken);

                var url = string.Format("https://www.careers-portal.example/services/SavedSearchService.svc" + "/List");

                // The same three-attempt loop as the other requests, with SendRequest run on the
                // thread pool.
                for (var i = 0; fetchData == null && i < 3; ++i)
                {
                    var request = (HttpWebRequest)WebRequest.Create(url);

                    request.Headers.Add("x-jsclient", clientID);
                    request.Headers.Add("x-jsauth", xJsAuth);
                    request.Timeout = 30 * 1000;

                    fetchData = await Task.Run(() => SendRequest(request));
                }

                if (!string.IsNullOrEmpty(fetchData))
                {
                    SavedSearchItem[] response;

                    using (MemoryStream memStream = new MemoryStream(new UTF8Encoding().GetBytes(fetchData)))
                    {
                        var deserializer = new DataContractSerializer(typeof(SavedSearchItem[]));

                        response = (SavedSearchItem[])deserializer.ReadObject(memStream);
                    }

                    var items = response.ToList<SavedSearchItem>();

                    // SavedSearchCount counts all returned searches, while NotifCount counts only
                    // those with a non-zero EmailFrequency. For example, five searches with two at
                    // frequency 0 give "5" and "3".
                    SavedSearchCount = items.Count.ToString();

                    NotifCount = items.Where(x => x.EmailFrequency != 0).Count().ToString();
                }
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex);
            }
        }
    }
}
