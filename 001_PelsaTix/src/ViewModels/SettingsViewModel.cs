/*
 * Settings page view model that handles sign-in navigation, sign-out and account deletion against
 * remote services. Both network paths read stored session values from Preferences, send a request
 * up to three times through SendRequest, and parse the reply. Deletion builds a signed header from
 * the session ID and a random nonce, and only a reply that parses as true leads on to sign-out. A
 * successful sign-out clears the stored token and session ID and caches a signed-out status.
 */
using PelsaTix.Helpers;
using PelsaTix.Models;
using PelsaTix.Resources.TextResourcing;
using MonkeyCache.FileStore;
using MvvmHelpers.Commands;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelsaTix.ViewModels
{
    public class SettingsViewModel : ViewModelBase
    {
        private bool _hasInternet;

        public ObservableCollection<Item> Settings { get; }
        public AsyncCommand LoginCommand { get; }
        public AsyncCommand LogoutCommand { get; }
        public AsyncCommand DeleteCommand { get; }

        /// <summary>
        /// Raises the HasInternet change notification on every set, even when the value is
        /// unchanged.
        /// </summary>
        public bool HasInternet
        {
            get
            {
                return this._hasInternet;
            }
            set
            {
                this._hasInternet = value;
                OnPropertyChanged("HasInternet");
            }
        }

        public SettingsViewModel()
        {
            Settings = new ObservableCollection<Item>();
            LoginCommand = new AsyncCommand(OnLoginClicked);
            LogoutCommand = new AsyncCommand(OnLogoutClicked);
            DeleteCommand = new AsyncCommand(OnDeleteClicked);
        }

        public void OnAppearing()
        {
            CheckLoginStatus();
            base.OnAppearing();
        }

        async Task OnLoginClicked()
        {
            // Navigates only when the user is not logged in; otherwise the command does nothing.
            if (!base.LoggedIn)
            {
                await Shell.Current.GoToAsync("LoginPage");
            }
        }

        public async Task OnDeleteClicked()
        {
            // Handle authorization token
            string authSecurityToken = null;
            string sessionID = Preferences.Get("sessionID", string.Empty);
            string clientID = Preferences.Get("clientID", string.Empty);
            string authToken = Preferences.Get("authToken", string.Empty);
            // The nonce has as many random bytes as the session ID has characters. For example, a
            // 16-character ID gives 16 bytes, which is 24 Base64 characters. The nonce is
            // uppercased once, so the hashed text and the appended text match.
            byte[] nonceBytes = new byte[sessionID.Length];
            RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
            rng.GetBytes(nonceBytes);
            string nonce = Convert.ToBase64String(nonceBytes).ToUpper();
            using (SHA256Managed sha256 = new SHA256Managed())
            {
                string saltUsrAgent = sessionID + nonce;
                // The token is the Base64 of the SHA-256 hash of session ID plus nonce (32 bytes,
                // 44 characters), followed by the nonce itself. The 16-character example therefore
                // gives a 68-character token, which the header pairs with the stored auth token
                // after a colon.
                authSecurityToken = Convert.ToBase64String(sha256.ComputeHash(Encoding.Default.GetBytes(saltUsrAgent))) + nonce;
            }
            string sAuth = string.Format("{0}:{1}", authSecurityToken, authToken);

            // Delete account
            string removeResult = null;
            bool boolResult = false;
            string removeUrl = string.Format("https://www.recruitment.example/services/CandidateService.svc/RemoveAccount", new object[0]);
            try
            {
                // The loop stops at the first non-null reply, so at most three requests are sent.
                for (int i = 0; removeResult == null && i < 3; i++)
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(removeUrl);
                    request.Headers.Add("x-jsclient", clientID);
                    request.Headers.Add("x-jsauth", sAuth);
                    request.Timeout = 30000;
                    removeResult = SendRequest(request);
                }
                if (!string.IsNullOrEmpty(removeResult))
                {
                    using (MemoryStream memoStream = new MemoryStream(new UTF8Encoding().GetBytes(removeResult)))
                    {
                        // The reply body is read as a DataContractSerializer-serialized boolean.
                        DataContractSerializer boolSerializer = new DataContractSerializer(typeof(bool));
                        boolResult = (bool)boolSerializer.ReadObject(memoStream);
                    }
                }
            }
            catch (Exception) { }
            // No reply, a reply that does not parse, and a refusal all leave the account in place.
            if (!boolResult)
            {
                Popup.StartPopup("Account removal failed");
                IsBusy = false;
                return;
            }
            // Sign-out runs only after the service confirmed the removal, and it is not awaited, so
            // the next lines run before sign-out finishes.
            OnLogoutClicked();
            LoggedIn = false;
            IsBusy = false;
        }

        async Task OnLogoutClicked()
        {
            string clientUserID = Preferences.Get("clientUserID", string.Empty);
            string clientID = Preferences.Get("clientID", string.Empty);
            string result = null;
            string response = null;
            string logoffUrl = string.Format("https://www.recruitment.example/services/AuthService.svc/Logoff?a={0}&b={1}", WebUtility.UrlEncode(clientID), WebUtility.UrlEncode(clientUserID));
            try
            {
                // The loop exits after the first non-null reply or after three tries. Each
                // non-empty reply is parsed as XML, and the text of its root element becomes the
                // response.
                for (int i = 0; result == null && i < 3; i++)
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(logoffUrl);
                    request.Timeout = 30000;
                    result = SendRequest(request);
                    if (!string.IsNullOrEmpty(result))
                        response = System.Xml.Linq.XDocument.Parse(result).Root.Value;
                }
                // Any non-empty root text counts as success. An empty reply, or one whose root
                // holds no text, falls through to the failure popup.
                if (!string.IsNullOrEmpty(response))
                {
                    // The cached status expires after ten minutes, while the cleared preferences
                    // persist.
                    Barrel.Current.Add(key: "LogStatus", data: "false", expireIn: TimeSpan.FromMinutes(10));
                    Preferences.Set("authToken", "");
                    Preferences.Set("sessionID", "");
                    LoggedIn = false;
                    return;
                }
                Popup.StartPopup("Sign out failed");
            }
            catch (WebException) { Console.WriteLine(""); }
        }

        async Task GetSettings()
        {
            IsBusy = true;
            try
            {
                // Empties the bound collection while IsBusy is true; the finally block resets
                // IsBusy even if clearing throws.
                Settings.Clear();
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
