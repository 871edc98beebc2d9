/*
 * Boots the app: it prepares the cache and localization, then starts a server version check that
 * sets the first page. It records the device region, registers the push token with the service
 * when the token is new or has changed, and listens for tapped notifications and deep links. Those
 * handlers replace MainPage only after the version check has finished. Theme resources are
 * reapplied on start, resume, sleep and system theme changes. Blocking HTTP calls go through
 * SendRequest on a worker thread, with up to three attempts per request, and RemoveOutdated prunes
 * the saved-job list kept in the cache.
 */
using com.LanvoTo.MobileAppService;
using PelsaTix.Helpers;
using MonkeyCache.FileStore;
using Newtonsoft.Json;
using Plugin.FirebasePushNotification;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelsaTix
{
    public partial class App : Application
    {
        // The version check that sets the first MainPage; a link or a tapped notification waits
        // for it, so its page replaces the check's one as when the check ended in the constructor.
        private Task versionCheck;

        /// <summary>
        /// Order matters here. InitializeComponent and Barrel.ApplicationId must be set before any
        /// Barrel call. CheckVersion starts before the rest of startup runs and assigns MainPage
        /// once the server has answered, without holding the main thread.
        /// </summary>
        public App(string ssID)
        {
            InitializeComponent();
            Barrel.ApplicationId = AppInfo.PackageName;

            //setup languages
            LocalizationResourceManager.Current.Init(PelsaTix.Resources.TextResourcing.Mobile.ResourceManager);
            LocalizationResourceManager.Current.Init(PelsaTix.Resources.TextResourcing.JobApply.ResourceManager);
            LocalizationResourceManager.Current.Init(PelsaTix.Resources.TextResourcing.SavedSearches.ResourceManager);

            //check version for upgrade.
            versionCheck = CheckVersion(ssID);

            //get country
            RegionInfo MarketRegion = RegionInfo.CurrentRegion;
            // Both keys are written together whenever either one is missing, so the stored pair
            // always comes from one region. Values already stored are kept even if the device
            // region changes later. For example, a device set to Germany stores DEU and its
            // display name.
            if (!Barrel.Current.Exists("countryCode") || !Barrel.Current.Exists("countryName"))
            {
                Barrel.Current.Add("countryCode", MarketRegion.ThreeLetterISORegionName, TimeSpan.Zero);
                Barrel.Current.Add("countryName", MarketRegion.DisplayName, TimeSpan.Zero);
            }

            //push notifications
            string token = CrossFirebasePushNotification.Current.Token;
            // The last token sent is kept in Preferences, and comparing it with the plugin's
            // current token limits registration to a first run or a changed token.
            string pushToken = Preferences.Get("PushDeviceToken", null);

            //if push token doesnt exist or its different to in storage one, send to api
            if (string.IsNullOrEmpty(pushToken) || token != pushToken)
            {
                // RegisterPushNotif is async void, so the constructor goes on without waiting for
                // its five-second delay or its requests.
                RegisterPushNotif(token);
            }

            CrossFirebasePushNotification.Current.OnTokenRefresh += Current_OnTokenRefresh;

            //registering listeners
            MessagingCenter.Subscribe<object, string>(this, "Notif", async (obj, id) =>
            {
                await versionCheck;

                bool LoggedIn = false;
                // LogStatus is a cached string read with bool.Parse, and with no entry the user
                // counts as logged out.
                if (Barrel.Current.Exists("LogStatus"))
                {
                    string log = Barrel.Current.Get<string>("LogStatus");
                    LoggedIn = bool.Parse(log);
                }

                // The id reaches the shell's third argument only for a logged-in user with a
                // non-null id; any other case rebuilds the shell with all three arguments null.
                if (LoggedIn && id != null)
                {
                    MainPage = new AppShell(null, null, id);
                }
                else
                {
                    MainPage = new AppShell(null, null, null);
                }
            });
        }

        /// <summary>
        /// Runs the same compare-and-register step as the constructor, reading the token from the
        /// plugin rather than from the event arguments.
        /// </summary>
        private void Current_OnTokenRefresh(object source, FirebasePushNotificationTokenEventArgs e)
        {
            //get latest token
            string token = CrossFirebasePushNotification.Current.Token;
            string pushToken = Preferences.Get("PushDeviceToken", null);

            //if push token doesnt exist or its different to in storage one, send to api
            if (string.IsNullOrEmpty(pushToken) || token != pushToken)
            {
                RegisterPushNotif(token);
            }
        }

        /// <summary>
        /// Lets code outside the class run the protected link handler. Because the handler awaits
        /// the version check, this call may return before the page changes.
        /// </summary>
        public async void SendOnAppLinkRequestRecieved(Uri uri)
        {
            OnAppLinkRequestReceived(uri);
        }

        public async void TestPopup()
        {
        }

        protected override async void OnAppLinkRequestReceived(Uri uri)
        {
            base.OnAppLinkRequestReceived(uri);
            await versionCheck;

            if ((uri.Host.ToLower() == "lanvotoandroidapp" || uri.Host.ToLower() == "iosapp") && uri.Segments != null && uri.Segments.Length == 2)
            {
                string id = uri.Segments[1].Replace("/", "");

                // Every '?' is stripped, so "?abc" becomes "abc" and is passed as the shell's
                // second argument; an empty query rebuilds the shell with no arguments.
                string ssloc = uri.Query.Replace("?", "");

                if (!string.IsNullOrEmpty(ssloc))
                {
                    MainPage = new AppShell(null, ssloc, null);
                }
                else
                {
                    MainPage = new AppShell(null, null, null);
                }
            }
        }

        protected override void OnStart()
        {
            // Start reuses the resume path, so the theme is applied and the theme-change handler
            // attached at launch too.
            OnResume();
        }

        protected override void OnSleep()
        {
            TheTheme.SetTheme();

            // This detach pairs with the attach in OnResume. Without it, every resume would add
            // another handler and each system theme change would run SetTheme once per handler.
            RequestedThemeChanged -= App_RequestedThemeChanged;
        }

        protected override void OnResume()
        {
            TheTheme.SetTheme();

            RequestedThemeChanged += App_RequestedThemeChanged;
        }

        private void App_RequestedThemeChanged(object sender, AppThemeChangedEventArgs e)
        {
            // SetTheme writes application resources that the UI uses, so the call is marshalled to
            // the main thread.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                TheTheme.SetTheme();
            });
        }

        private async void RegisterPushNotif(string token)
        {
            // The token is stored before any request, so the next comparison treats it as
            // registered whatever the request's outcome.
            Preferences.Set("PushDeviceToken", token);

            //check login
            bool LoggedIn = false;
            if (Barrel.Current.Exists("LogStatus"))
            {
                string log = Barrel.Current.Get<string>("LogStatus");
                LoggedIn = bool.Parse(log);
            }

            string clientID = "";
            string authTokens = "";

            if (LoggedIn)
            {
                string authHash = null;
                string sessionID = Preferences.Get("sessionID", string.Empty);
                clientID = Preferences.Get("clientID", string.Empty);
                string authToken = Preferences.Get("authToken", string.Empty);

                // The salt length follows the session id: a 12-character id gives 12 random bytes,
                // which Base64 turns into 16 characters that are then upper-cased.
                byte[] saltBytes = new byte[sessionID.Length];
                new RNGCryptoServiceProvider().GetBytes(saltBytes);

                //need this as salt 2
                string salt = Convert.ToBase64String(saltBytes).ToUpper();

                using (var hashValue = new SHA256Managed())
                {
                    string combine = sessionID + salt;

                    // The result is the Base64 of the 32-byte SHA-256 of sessionID plus salt (44
                    // characters), followed by the salt itself.
                    authHash = Convert.ToBase64String(hashValue.ComputeHash(Encoding.Default.GetBytes(combine))) + salt;
                }

                // Sent as the x-jsauth header in the form hash+salt:authToken.
                authTokens = $"{authHash}:{authToken}";
            }

            // Waits five seconds before sending. The auth values above were computed before the
            // wait and are reused for every attempt.
            await Task.Delay(5000);

            //send to api
            if (!string.IsNullOrEmpty(token))
            {
                string result = null;

                // Any platform other than iOS is reported as Android.
                string platform = DeviceInfo.Platform == DevicePlatform.iOS ? "iOS" : "Android";

                string s_platformversion = DeviceInfo.VersionString;
                string s_appversion = AppInfo.VersionString;

                string DeviceId = Preferences.Get("clientID", string.Empty);
                // Without a stored clientID, a new GUID is made and saved under that key, so later
                // runs send the same device id.
                if (string.IsNullOrWhiteSpace(DeviceId))
                {
                    DeviceId = Guid.NewGuid().ToString();
                    Preferences.Set("clientID", DeviceId);
                }

                string s_devicetoken = Preferences.Get("PushDeviceToken", null);

                string url = "https://www.jobboard.example/services/MobileAppService.svc/RegisterPushToken?platformType=" + platform + "&platformVersion=" + s_platformversion + "&appVersion=" + s_appversion + "&deviceID=" + DeviceId + "&pushToken=" + s_devicetoken;

                //send request
                for (int i = 0; result == null && i < 3; i++)
                {
                    // A new request object is made for each attempt because an HttpWebRequest
                    // cannot be sent again once it has been sent. The loop stops at the first
                    // non-null result, so there are at most three attempts of up to 30 seconds
                    // each.
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                    request.Timeout = 30000;

                    if (LoggedIn)
                    {
                        request.Headers.Add("x-jsclient", clientID);
                        request.Headers.Add("x-jsauth", authTokens);
                    }

                    // SendRequest blocks, so it runs on a worker thread.
                    result = await Task.Run(() => SendRequest(request));
                }

                if (!string.IsNullOrEmpty(result))
                {
                    using (MemoryStream stream = new MemoryStream(new UTF8Encoding().GetBytes(result)))
                    {
                        DataContractSerializer ser = new DataContractSerializer(typeof(bool));
                        try
                        {
                            bool registered = (bool)ser.ReadObject(stream);
                        }
                        catch (SerializationException)
                        {
                            // the registration result is not used
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The requests run off the main thread, and the rest on it. It always sets MainPage, except
        /// when the response parses but the serializer throws.
        /// </summary>
        private async Task CheckVersion(string ssID)
        {
            //send request
            string response = null;

            // The service receives "1" for iOS and "2" for every other platform.
            string platform = DeviceInfo.Platform == DevicePlatform.iOS ? "1" : "2";

            string version = DeviceInfo.VersionString;
            string appversion = AppInfo.VersionString;

            string url = "https://www.jobboard.example/services/MobileAppService.svc/SupportedVersion?platformType=" + platform + "&platformVersion=" + version + "&appVersion=" + appversion;

            // Null means the request failed, so a server that never answers costs at most about 90
            // seconds of timeouts before the fallback page.
            for (int i = 0; response == null && i < 3; i++)
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Timeout = 30000;

                response = await Task.Run(() => SendRequest(request));
            }

            //process request
            if (!string.IsNullOrEmpty(response))
            {
                using (MemoryStream stream = new MemoryStream(new UTF8Encoding().GetBytes(response)))
                {
                    DataContractSerializer ser = new DataContractSerializer(typeof(VersionCheck));
                    // The body is read as a VersionCheck data contract, and its IsSupported and
                    // Message values choose the page.
                    VersionCheck versionCheck = (VersionCheck)ser.ReadObject(stream);

                    if (!versionCheck.IsSupported)
                    {
                        // An unsupported version gets only the message page, with no shell and no
                        // ssID.
                        MainPage = new UnsupportedView(versionCheck.Message);
                        return;
                    }

                    if (versionCheck.IsSupported && !string.IsNullOrEmpty(versionCheck.Message))
                    {
                        // A supported version that comes with a message passes that message as the
                        // shell's first argument, along with ssID.
                        MainPage = new AppShell(versionCheck.Message, null, ssID);
                        return;
                    }

                    MainPage = new AppShell(null, null, ssID);
                    return;
                }
            }
            else
            {
                // With no answer after three attempts, or with an empty body, the app opens the
                // shell as if the version were supported.
                MainPage = new AppShell(null, null, ssID);
                return;
            }
        }

        /// <summary>
        /// Returns the body as UTF-8 text, or null when GetResponse throws a WebException on
        /// connection failure, timeout or an error status. An empty body gives an empty string,
        /// which ends the callers' retry loops but is then treated like no answer.
        /// </summary>
        public string SendRequest(HttpWebRequest request)
        {
            string result = null;

            try
            {
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    if (request.HaveResponse)
                    {
                        using (var sr = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8))
                        {
                            result = sr.ReadToEnd();
                        }
                    }
                }
            }
            catch (WebException) //not connected, or timeout or error
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Rewrites the cached saved-job list with the newest saves first and both display flags
        /// cleared.
        /// </summary>
        public async void RemoveOutdated()
        {
            List<Models.SavedJobModel> resultsAdded = new List<Models.SavedJobModel>();
            List<Models.SavedJobModel> saveListAdded = new List<Models.SavedJobModel>();

            // With no cached list, an empty list is serialized and stored at the end.
            if (Barrel.Current.Exists("SavedJobs"))
            {
                string saved = Barrel.Current.Get<string>("SavedJobs");
                List<Models.SavedJobModel> savedResults;

                using (MemoryStream stream = new MemoryStream(new UTF8Encoding().GetBytes(saved)))
                {
                    DataContractSerializer ser = new DataContractSerializer(typeof(List<Models.SavedJobModel>));
                    savedResults = (List<Models.SavedJobModel>)ser.ReadObject(stream);
                }

                saveListAdded = savedResults.OrderByDescending(x => x.DateSaved).ToList();

                foreach (var item in saveListAdded)
                {
                    // Both flags are reset on every job before the list is saved again.
                    item.Selected = false;
                    item.ShowNormal = false;
                }

                resultsAdded = new List<Models.SavedJobModel>(saveListAdded);
            }

            //remove jobs posted more than 9 days ago
            var toRemove = new List<Models.SavedJobModel>(resultsAdded);
            // Iterates over a copy so that resultsAdded can be changed inside the loop without
            // breaking the enumeration.
            foreach (Models.SavedJobModel model in toRemove)
            {
                // The cutoff comes from the current local time. If it is now the 20th at 10:00, a
                // job posted on the 11th at 09:59 is removed and one posted at 10:01 is kept.
                if (model.Posted < DateTime.Now.AddDays(-9))
                {
                    resultsAdded.Remove(model);
                }
            }

            //save new version
            string serializedVal = null;
            using (MemoryStream stream = new MemoryStream())
            {
                DataContractSerializer ser = new DataContractSerializer(typeof(List<Models.SavedJobModel>));
                ser.WriteObject(stream, resultsAdded);
                // Rewinds so the reader gets the XML just written.
                stream.Seek(0, SeekOrigin.Begin);
                using (StreamReader sr = new StreamReader(stream))
                {
                    serializedVal = sr.ReadToEnd();
                }
            }

            // Overwrites the cached list with the pruned one.
            Barrel.Current.Add("SavedJobs", serializedVal, TimeSpan.Zero);
        }
    }
}
