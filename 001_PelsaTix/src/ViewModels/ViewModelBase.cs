/*
 * Base view model that pages share: it tracks internet connectivity and login state, talks to the
 * web service through blocking HttpWebRequest calls, and shows notification popups. Login state
 * comes from ValidateSession, which salts and hashes the stored session id, sends it with the auth
 * token, and caches the server's true/false answer in the Barrel under "LogStatus" for ten
 * minutes. CheckLoginStatus and the connectivity handler read that cache and call the server only
 * once it has expired. Every network call goes through SendRequest, which returns null on failure,
 * and every caller tries up to three times. The Barrel flags "fauxOpen" and "ssIDOpen" stop a
 * second popup of the same kind from opening while one is showing.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using MonkeyCache.FileStore;
using MvvmHelpers;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Essentials;
using PelsaTix.Helpers;
using com.LanvoTo.MobileAppService;
using System.IO;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Xml.Linq;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.ComponentModel;
using PelsaTix.Models;
using PelsaTix.ViewModels;
using PelsaTix.Views;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;

namespace PelsaTix.ViewModels
{
    /// <summary>
    /// Derives from MvvmHelpers' BaseViewModel, which supplies SetProperty, OnPropertyChanged and
    /// IsBusy used below.
    /// </summary>
    public class ViewModelBase : BaseViewModel
    {
        /// <summary>
        /// Replaced by each GetLocation call; its token is passed to the geolocation request.
        /// </summary>
        CancellationTokenSource cts;
        bool _loggedIn;
        bool _isNotConnected;

        public ViewModelBase()
        {

            // Watch for connectivity change
            var weakSelf = new WeakReference<ViewModelBase>(this);
            // Declared as null first so the lambda can refer to itself and unsubscribe.
            EventHandler<ConnectivityChangedEventArgs> handler = null;
            handler = (s, e) =>
            {
                // Only a weak reference is held, so the static Connectivity event does not keep
                // this view model alive; once it has been collected, the next connectivity change
                // removes the handler.
                if (weakSelf.TryGetTarget(out var vm))
                    vm.Connectivity_ConnectivityChanged(s, e);
                else
                    Connectivity.ConnectivityChanged -= handler;
            };
            Connectivity.ConnectivityChanged += handler;

            // Check for connection
            IsNotConnected = Connectivity.NetworkAccess != NetworkAccess.Internet;

            // Check for Lists
            if (string.IsNullOrWhiteSpace(Barrel.Current.Get<string>("DataList")))
            {
                // Fetches the data lists only when none are cached; GetSearchParams is async void,
                // so the constructor does not wait for it.
                GetSearchParams();
            }

            // Open Notif If not Open
            MessagingCenter.Subscribe<object, string[]>(this, "NotifOpen", (obj, notif) =>
            {
                // Defaults to closed when the flag has never been written.
                bool fauxOpen = false;
                if (Barrel.Current.Exists("fauxOpen"))
                {
                    fauxOpen = Barrel.Current.Get<bool>("fauxOpen");
                }
                if (!fauxOpen)
                {
                    // The notif array must hold at least three entries, used as title, body and
                    // id.
                    FauxPopup(notif[0], notif[1], notif[2]);
                }
            });

            // Open Bad SSID Notif/ID
            MessagingCenter.Subscribe<object, string>(this, "BadssID", (obj, notif) =>
            {
                bool ssIDOpen = false;
                if (Barrel.Current.Exists("ssIDOpen"))
                {
                    ssIDOpen = Barrel.Current.Get<bool>("ssIDOpen");
                }
                if (!ssIDOpen)
                {
                    // Skipped while an earlier bad-SSID popup still has its flag set.
                    sendPopBadSSID();
                }
            });

        }

        public async void OnAppearing()
        {
            Task.Delay(1000);
            IsNotConnected = Connectivity.NetworkAccess != NetworkAccess.Internet;
        }

        // Logged In
        public bool LoggedIn
        {
            get { return _loggedIn; }
            set
            {
                SetProperty(ref _loggedIn, value);
                OnPropertyChanged("LoggedIn");
            }
        }

        // No Internet Popup
        public bool IsNotConnected
        {
            get { return _isNotConnected; }
            set
            {
                SetProperty(ref _isNotConnected, value);
                OnPropertyChanged("IsNotConnected");
            }
        }

        /// <summary>
        /// Leaves LoggedIn unchanged while offline. Example: if the status was validated 4 minutes
        /// ago, the cached "True"/"False" string is parsed; after 10 minutes the entry has expired
        /// and ValidateSession asks the server and caches the answer again.
        /// </summary>
        public void CheckLoginStatus()
        {
            if (!IsNotConnected)
            {
                if (Barrel.Current.IsExpired("LogStatus"))
                {
                    if (ValidateSession())
                    {
                        LoggedIn = true;
                    }
                    else
                    {
                        LoggedIn = false;
                    }
                }
                else
                {
                    LoggedIn = Boolean.Parse(Barrel.Current.Get<string>("LogStatus"));
                }
            }
        }

        // Bad SSID Pop up
        public async void sendPopBadSSID()
        {
            // The flag stays set across both 2.5 s waits, so further BadssID messages are ignored
            // for about 5 seconds.
            Barrel.Current.Add<bool>("ssIDOpen", true, TimeSpan.Zero);
            await Task.Delay(2500);
            Popup.StartPopupLong("Failed to get Saved Search. Please check that you're logged in.");
            await Task.Delay(2500);
            Barrel.Current.Add<bool>("ssIDOpen", false, TimeSpan.Zero);
        }

        // Faux Popup
        public async void FauxPopup(string title, string body, string id)
        {
            // Set is open
            Barrel.Current.Add<bool>("fauxOpen", true, TimeSpan.Zero);
            // Treated as logged out when no status has been cached.
            var cachedLoggedIn = false;

            if (Barrel.Current.Exists("LogStatus"))
            {
                // A notification that carries an id is shown only to a logged-in user; one without
                // an id is shown to anyone.
                cachedLoggedIn = Boolean.Parse(Barrel.Current.Get<string>("LogStatus"));
            }
            
            // If Exists
            if (cachedLoggedIn || string.IsNullOrEmpty(id))
            {
                // Initialize View
                var popup = new FauxNotificationPage(title, body, id);
                // Animation
                popup.Animation = new ScaleAnimation
                {
                    PositionIn = MoveAnimationOptions.Top,
                    PositionOut = MoveAnimationOptions.Top,
                    DurationIn = 400,
                    DurationOut = 300
                };
                // Open
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popup);
                // Handle Click Return
                if (!string.IsNullOrEmpty(await popup.PopupClosedTask))
                {
                    // Navigation is sent to the main thread; a non-empty result from
                    // PopupClosedTask opens the saved search page for this id.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Get the Search and Show
                        Application.Current.MainPage.Navigation.PushAsync(new SavedSearchJobListPage(id, true));
                    });
                }
            }
            // Cleared whether or not the popup was shown, so the next NotifOpen message can
            // display.
            Barrel.Current.Add<bool>("fauxOpen", false, TimeSpan.Zero);
        }

        /// <summary>
        /// Turns the string into bytes, mixes each byte with its neighbours in four passes, then
        /// writes two lowercase hex digits per byte. A 5-character input gives 10 characters, and
        /// an empty input gives an empty string. Characters outside ASCII become '?' before mixing.
        /// </summary>
        public string QuickEncrypt(string source, int key)
        {
            int chars = source.Length;
            // Convert it to a byte array
            byte[] b = System.Text.Encoding.ASCII.GetBytes(source);
            // Encrypt each byte using the key and the value of
            // the previous byte in the array.
            int A = 11 + key % 233;
            int B = 7 + key % 239;
            int c = 5 + key % 241;
            int m = 3 + key % 251;
            // Forward pass: each byte is XORed with the already-changed previous byte and with
            // that byte times A, so changes ripple toward the end.
            for (int i = 1; i <= (chars - 1); i++)
            {
                b[i] = (byte)((b[i] ^ b[i - 1] ^ A * b[i - 1]) % 256);
            }

            // Operate on the bytes in the opposite order, using a different multiplier.
            for (int i = (chars - 2); i >= 0; i += -1)
            {
                // The backward pass with B ripples changes toward the start, so after these two
                // passes every byte depends on the whole input.
                b[i] = (byte)((b[i] ^ b[i + 1] ^ B * b[i + 1]) % 256);
            }

            // Again in normal order, adjacent to the byte used last time (one byte removed).
            for (int i = 2; i <= (chars - 1); i++)
            {
                // The third and fourth passes use the byte two places away plus the adjacent byte
                // times c or m; inputs shorter than 3 characters skip both.
                b[i] = (byte)((b[i] ^ b[i - 2] ^ c * b[i - 1]) % 256);
            }

            // Now in reverse...
            for (int i = (chars - 3); i >= 0; i += -1)
            {
                b[i] = (byte)((b[i] ^ b[i + 2] ^ m * b[i + 1]) % 256);
            }

            // Convert back to ASCII
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i <= (chars - 1); i++)
            {
                // Pads values below 16 so every byte takes exactly two hex characters.
                if (b[i] < 16)
                    sb.Append("0");
                sb.Append(Convert.ToString((int)b[i], 16));
            }

            // Return the obfuscated string
            return sb.ToString();
        }

        // Session ID
        public void PerformHandShake()
        {
            // The client id is generated once and kept in Preferences across runs.
            var clientId = Preferences.Get("clientID", string.Empty);
            if (string.IsNullOrWhiteSpace(clientId))
            {
                clientId = Guid.NewGuid().ToString();
                Preferences.Set("clientID", clientId);
            }

            var sessionId = "";
            var url = $"https://www.lanvoto.com/services/AuthService.svc/Handshake?a={WebUtility.UrlEncode(clientId)}";

            string response = null;
            int retry;
            // Up to three attempts; the loop stops at the first non-null reply, because
            // SendRequest returns null on a WebException.
            for (retry = 0; response == null && retry < 3; retry++)
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Timeout = 30000;
                response = SendRequest(request);
            }

            if (!string.IsNullOrEmpty(response))
            {
                // The session id is the text of the reply's XML root element; with no reply, the
                // stored sessionID is left as it was.
                sessionId = XDocument.Parse(response).Root.Value;
                Preferences.Set("sessionID", sessionId);
            }
        }

        public bool ValidateSession()
        {
            // Collect tokens to validate
            var authToken = Preferences.Get("authToken", string.Empty);
            var sessionId = Preferences.Get("sessionID", string.Empty);
            var clientId = Preferences.Get("clientID", string.Empty);
            // Any missing token means not logged in, with no server call and no change to the
            // LogStatus cache.
            if (string.IsNullOrEmpty(authToken) || string.IsNullOrEmpty(sessionId) || string.IsNullOrEmpty(clientId))
            {
                return false;
            }

            // Create unique authentication string
            string hash = null;
            // The random salt has as many bytes as the session id has characters, and is
            // Base64-encoded and upper-cased.
            byte[] saltBytes = new byte[sessionId.Length];
            new RNGCryptoServiceProvider().GetBytes(saltBytes);
            string salt = Convert.ToBase64String(saltBytes).ToUpper();
            using (SHA256Managed sha = new SHA256Managed())
            {
                string strHash = sessionId + salt;
                hash = Convert.ToBase64String(sha.ComputeHash(Encoding.Default.GetBytes(strHash)));
                // The value sent is Base64(SHA-256(sessionId + salt)) followed by the salt itself;
                // the auth token is added after a colon.
                hash += salt;
            }
            
            var authString = $"{hash}:{authToken}";

            // Validation server request
            string response = null;
            string result = null;
            // Both values are URL-encoded because Base64 output can contain '+', '/' and '='.
            var url = $"https://www.lanvoto.com/services/AuthService.svc/Validate?a={WebUtility.UrlEncode(clientId)}&b={WebUtility.UrlEncode(authString)}";
            try
            { 
                int retry;
                for (retry = 0; response == null && retry < 3; retry++)
                {
                    var request = (HttpWebRequest)WebRequest.Create(url);
                    request.Timeout = 30000;
                    response = SendRequest(request);
                }

                // An empty or missing reply counts as not logged in.
                if (!string.IsNullOrEmpty(response))
                {
                    result = XDocument.Parse(response).Root.Value;
                }
                else
                {
                    result = Boolean.FalseString;
                }
            }
            catch (System.Net.WebException ex)
            {
                result = Boolean.FalseString;
            }

            // Caches the answer for ten minutes; CheckLoginStatus and the connectivity handler
            // reuse it until it expires.
            Barrel.Current.Add<string>("LogStatus", result, TimeSpan.FromMinutes(10));
            return Boolean.Parse(result);
        }

        public async Task<LocationModel> GetLocation()
        {
            Popup.StartPopup("Getting Location");
            LocationModel location = new LocationModel();

            try
            {
                // Medium accuracy with a 10-second timeout.
                var request = new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(10));

                cts = new CancellationTokenSource();
                var result = await Geolocation.GetLocationAsync(request, cts.Token);

                if (result != null)
                {
                    // Get Location from GPS
                    var placemarks = await Geocoding.GetPlacemarksAsync(result);
                    // Takes the most specific area name available: SubLocality, else Locality,
                    // else SubAdminArea. With no fix or no placemark, Location stays unset.
                    var placemark = placemarks?.FirstOrDefault();

                    // Set Location
                    if (placemark != null)
                    {
                        // Set Location
                        location.Location = string.IsNullOrEmpty(placemark.SubLocality) ? (string.IsNullOrEmpty(placemark.Locality) ? placemark.SubAdminArea: placemark.Locality) : placemark.SubLocality;;
                    }
                }
            }
            catch (FeatureNotSupportedException fnsEx)
            {
                // Handle not supported on device exception
                location.ErrorMsg = Resources.TextResourcing.Mobile.locationErrorDefault;
            }
            catch (FeatureNotEnabledException fneEx)
            {
                // Feature Not Enabled
                location.ErrorMsg = Resources.TextResourcing.Mobile.locationErrorDefault;
            }
            catch (PermissionException pEx)
            {
                // Permissions not granted
                location.ErrorMsg = Resources.TextResourcing.Mobile.locationErrorDefault;
            }
            catch (Exception ex)
            {
                // Every failure sets the same ErrorMsg, so callers check it rather than catch
                // exceptions.
                location.ErrorMsg = Resources.TextResourcing.Mobile.locationErrorDefault;
            }

            return location;
        }

        public async void GetSearchParams()
        {
            string response = null;
            // The raw reply is cached under DataList for DeserializeDataList to read; if the fetch
            // fails the cache stays empty, so the next view model that is built tries again.
            var url = $"https://www.lanvoto.com/services/MobileAppService.svc/DataLists";

            try
            {
                int retry;
                for (retry = 0; response == null && retry < 3; retry++)
                {
                    var request = (HttpWebRequest)WebRequest.Create(url);
                    request.Timeout = 30000;
                    response = SendRequest(request);
                }

                if (response != null)
                {
                    Barrel.Current.Add<string>("DataList", response, TimeSpan.Zero);
                }
            }
            catch (System.Net.WebException ex)
            {
                Console.WriteLine("");
            }

            // Cleared whether or not the lists were fetched.
            IsBusy = false;
        }

        // Deserialize ListData
        public ConfigData DeserializeDataList(string xml)
        {
            // Nothing cached (no reply from DataLists) means no configuration.
            if (string.IsNullOrWhiteSpace(xml))
                return null;
            // The XML is encoded as UTF-8 bytes for DataContractSerializer, whose root object is
            // cast to ConfigData.
            using (MemoryStream memoryStream = new MemoryStream(new UTF8Encoding().GetBytes(xml)))
            {
                DataContractSerializer serializer = new DataContractSerializer(typeof(ConfigData));
                return serializer.ReadObject(memoryStream) as ConfigData;
            }
        }

        public List<int> FillProximity()
        {
            // A new list is built on each call, so callers may change it.
            return new List<int>() { 1, 5, 10, 15, 25, 50, 75, 100 };
        }

        public List<string> FillPosted()
        {
            return new List<string>() { "0", "1", "2", "3", "4", "5", "6", "7" };
        }

        public List<string> FillSortby()
        {
            return new List<string>() { "Best Match", "Latest" };
        }

        // Check for internet watch
        private async void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {

            // Waits 600 ms, then uses the access level carried by the event rather than querying
            // Connectivity again.
            await Task.Delay(600);
            // Updat Network connection Prop
            IsNotConnected = e.NetworkAccess != NetworkAccess.Internet;

            if (!IsNotConnected)
            {
                if (Barrel.Current.IsExpired("LogStatus"))
                {
                    // ValidateSession makes blocking web requests, so it runs on a worker thread
                    // and its result is awaited.
                    LoggedIn = await Task.Run(() => ValidateSession());
                }
                else
                {
                    // The cached status is still valid, so CheckLoginStatus reads it without a
                    // server call.
                    CheckLoginStatus();
                }
            }
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        public void ShowNoInternetPop()
        {
            Popup.StartPopup(Resources.TextResourcing.Mobile.noInternetPopup);
        }

        public string SendRequest(HttpWebRequest request)
        {
            string result = null;
            try
            {
                // HttpWebRequest throws WebException for error status codes as well as network
                // failures, so both return null.
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    if (request.HaveResponse)
                    {
                        // The body is read as UTF-8, whatever charset the response declares.
                        using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                        {
                            result = reader.ReadToEnd();
                        }
                    }
                }
            }
            catch (System.Net.WebException ex)
            {
                Console.WriteLine("");
                result = null;
            }

            return result;
        }

        public async void GetAppMsg()
        {
            // Call server for Message
            string response = null;
            string authString = null;

            var sessionId = Preferences.Get("sessionID", string.Empty);
            var clientId = Preferences.Get("clientID", string.Empty);
            var authToken = Preferences.Get("authToken", string.Empty);
            // Builds the same salted session hash as ValidateSession.
            byte[] saltBytes = new byte[sessionId.Length];
            new RNGCryptoServiceProvider().GetBytes(saltBytes);
            string salt = Convert.ToBase64String(saltBytes).ToUpper();
            using (SHA256Managed sha = new SHA256Managed())
            {
                string strHash = sessionId + salt;
                authString = Convert.ToBase64String(sha.ComputeHash(Encoding.Default.GetBytes(strHash)));
                authString += salt;
            }

            var tempString = $"{authString}:{authToken}";
            var url = $"https://www.lanvoto.com/services/MobileAppService.svc/AppMessage";

            int retry;
            // Up to three attempts, stopping at the first non-null reply.
            for (retry = 0; response == null && retry < 3; retry++)
            {
                var request = (HttpWebRequest)WebRequest.Create(url);

                // The client id and the auth string go in headers rather than the query string.
                request.Headers.Add("x-jsclient", clientId);
                request.Headers.Add("x-jsauth", tempString);

                request.Timeout = 30000;

                response = SendRequest(request);
            }


            // An empty or missing reply shows nothing.
            if (!string.IsNullOrEmpty(response))
            {
                // Deserialize returned data
                AppMessage msg = null;
                using (MemoryStream memoryStream = new MemoryStream(new UTF8Encoding().GetBytes(response)))
                {
                    DataContractSerializer serializer = new DataContractSerializer(typeof(AppMessage));
                    msg = serializer.ReadObject(memoryStream) as AppMessage;
                }

                // Show Message Prompt
                var popup = new DisplayMessagePage(msg.Title, msg.Detail);
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popup);
                // Awaits the popup's closing, so this method finishes only after the message is
                // dismissed.
                await popup.PopupClosedTask;
            }
        }
    }
}
