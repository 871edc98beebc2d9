/*
 * Signs a user in against a remote auth service and, when a push token is stored, registers that
 * token with a mobile service. OnLoginClicked first checks that both fields are filled in. It then
 * calls the base-class handshake and builds a salted hash of the stored session ID. Next it
 * encrypts the credentials and sends everything in a query string, trying up to three times. The
 * root XML value of the reply becomes the auth token stored in Preferences. Login state is shared
 * through Preferences (sessionID, clientID, clientUserID, authToken, lastUsedEmail) and through
 * cache entries that expire after ten minutes, and RegisterPushNotif reads those same values, so
 * it runs only after the login has written them.
 */
using PelsaTix.Helpers;
using PelsaTix.Resources.Custom;
using MonkeyCache;
using MonkeyCache.FileStore;
using MvvmHelpers;
using MvvmHelpers.Commands;
using System;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelsaTix.ViewModels
{
    public class LoginViewModel : ViewModelBase
    {
        public string Email { get; set; }
        public string Password { get; set; }
        public AsyncCommand LoginCommand { get; }
        public AsyncCommand ForgotPWCommand { get; }
        public AsyncCommand CreateAccCommand { get; }
        bool emailValid;
        public bool EmailValid
        {
            get => emailValid;
            set
            {
                emailValid = value;
                OnPropertyChanged("EmailValid");
            }
        }
        /// <summary>
        /// Set to true together with BtnTap on every failure path of OnLoginClicked; nothing in
        /// this class sets either back to false.
        /// </summary>
        bool loginFailed;
        public bool LoginFailed
        {
            get => loginFailed;
            set
            {
                loginFailed = value;
                OnPropertyChanged("LoginFailed");
            }
        }

        bool _showEmail;
        public bool ShowEmail
        {
            get => _showEmail;
            set
            {
                _showEmail = value;
                OnPropertyChanged("ShowEmail");
            }
        }
        bool _showPassword;
        public bool ShowPassword
        {
            get => _showPassword;
            set
            {
                _showPassword = value;
                OnPropertyChanged("ShowPassword");
            }
        }
        bool _btnTap;
        public bool BtnTap
        {
            get => _btnTap;
            set
            {
                _btnTap = value;
                OnPropertyChanged("BtnTap");
            }
        }

        public LoginViewModel()
        {
            LoginCommand = new AsyncCommand(OnLoginClicked);
            ForgotPWCommand = new AsyncCommand(OnForgotPWClick);
            CreateAccCommand = new AsyncCommand(OnCreateAccClick);
        }
        /// <summary>
        /// When CheckLoginStatus reports an existing sign-in, the login page is popped off the
        /// navigation stack straight away; the pop is started but not awaited.
        /// </summary>
        public void OnAppearing()
        {
            CheckLoginStatus();
            if (LoggedIn == true)
            {
                Application.Current.MainPage.Navigation.PopAsync();
            }
            base.OnAppearing();
        }

        async Task OnForgotPWClick()
        {
            await Browser.OpenAsync("https://www.vacancyhub.example/gb/en/mob/Home/ResetPassword", BrowserLaunchMode.SystemPreferred);
        }
        async Task OnCreateAccClick()
        {
            await Browser.OpenAsync("https://www.vacancyhub.example/gb/en/mob/Candidate/Registration/", BrowserLaunchMode.SystemPreferred);
        }
        async Task OnLoginClicked()
        {
            //performs login
            if (string.IsNullOrEmpty(Email) || string.IsNullOrEmpty(Password))
            {
                // Both fields must be non-empty before any network work; otherwise the failure
                // flags are raised and nothing is stored.
                LoginFailed = true;
                BtnTap = true;   
                return;
            }

            // The session and client IDs are read from Preferences only after the handshake call,
            // so they are whatever values are present once it returns.
            PerformHandShake();
            string session = Preferences.Get("sessionID", string.Empty);
            string client = Preferences.Get("clientID", string.Empty);

            // The session length sets the salt size: a 24-character session gives 24 random bytes,
            // which Base64-encode to 32 characters before being uppercased.
            int length = session.Length;

            //random salt
            byte[] bytes = new byte[length];
            RNGCryptoServiceProvider provider = new RNGCryptoServiceProvider();   
            provider.GetBytes(bytes);
            string salt = Convert.ToBase64String(bytes).ToUpper();

            //hashing
            string sessSalt;
            using (var msha256 = new SHA256Managed())
            {
                // sessSalt is the Base64 SHA-256 of session followed by salt, which is always 44
                // characters, with the salt appended. The 24-character example yields 44 + 32 = 76
                // characters, while an empty session gives an empty salt and the 44-character hash
                // alone.
                string concat = session + salt;
                var hash = msha256.ComputeHash(Encoding.Default.GetBytes(concat));
                var hashString = Convert.ToBase64String(hash);
                sessSalt = hashString + salt;
            }

            //creds encrypt
            var encryptedPassword = QuickEncrypt(Password, length);
            // Both credentials go through QuickEncrypt with the same length. The encrypted email
            // is kept as clientUserID, which the sign-out request later sends as its b parameter.
            var encryptedEmail = QuickEncrypt(Email, length);

            Preferences.Set("clientUserID", encryptedEmail);
            string responseData = null;
            string responseString = null;
            // Every value is URL-encoded because Base64 output can contain '+', '/' and '='.
            string URL = $"https://www.vacancyhub.example/services/AuthService.svc/Logon?a={WebUtility.UrlEncode(client)}&b={WebUtility.UrlEncode(encryptedEmail)}&c={WebUtility.UrlEncode(sessSalt)}&d={WebUtility.UrlEncode(encryptedPassword)}";

            try
            {
                //login
                int i = 0;
                // Up to three attempts, ending as soon as SendRequest gives back a non-null reply.
                // The reply's XML root text is kept as responseString, and a malformed reply
                // throws XmlException, handled below.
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

                // Only a null reply after all three attempts counts as a failed login here.
                if (responseData == null)
                {
                    LoginFailed = true;
                    BtnTap = true;
                    return;
                }

                // Both cache entries expire after ten minutes; LogStatus is stored as the text
                // "true" because RegisterPushNotif parses it back from a string and sign-out
                // overwrites it with "false".
                Barrel.Current.Add(key: "LoginToApply", data: true, expireIn: TimeSpan.FromMinutes(10));
                Barrel.Current.Add(key: "LogStatus", data: "true", expireIn: TimeSpan.FromMinutes(10));
                Preferences.Set("authToken", responseString);
                Preferences.Set("lastUsedEmail", Email);

                // Push registration runs only when a device token was saved earlier, and it comes
                // after LogStatus is set so that it sends the auth headers.
                if (Preferences.Get("PushDeviceToken", null) != null)
                {
                    RegisterPushNotif();
                }

                // The short pause comes before leaving the page, and autofill credentials are
                // committed on Android only after navigation has finished.
                await Task.Delay(500);
                await Application.Current.MainPage.Navigation.PopAsync();

                if (DeviceInfo.Platform == DevicePlatform.Android)
                {
                    //save credentials
                    DependencyService.Get<ICrossAutoFillManager>().Commit();
                }
            }
            catch (WebException walla)
            {
                // Network and XML failures end the same way as empty input: the status or message
                // goes to the console and the failure flags are raised.
                Console.WriteLine(walla.Status.ToString());
                LoginFailed = true;
                BtnTap = true;
                return;
            }
            catch (System.Xml.XmlException xmlEx)
            {
                Console.WriteLine(xmlEx.Message);
                LoginFailed = true;
                BtnTap = true;
                return;
            }
        }

        /// <summary>
        /// Sends platform, OS version, app version, device ID and push token to the registration
        /// endpoint, adding the x-jsclient and x-jsauth headers only when the cached LogStatus
        /// parses as true.
        /// </summary>
        void RegisterPushNotif()
        {
            // Boolean.Parse throws if the cached value is null or is not "true" or "false".
            bool logStatus = Boolean.Parse(Barrel.Current.Get<string>("LogStatus"));
            string clientID = "";
            string authHeader = "";
            if (logStatus)
            {
                string sessSalt = null;
                string session = Preferences.Get("sessionID", string.Empty);
                clientID = Preferences.Get("clientID", string.Empty);
                string authToken = Preferences.Get("authToken", string.Empty);

                //random salt
                byte[] bytes = new byte[session.Length];
                RNGCryptoServiceProvider provider = new RNGCryptoServiceProvider();
                provider.GetBytes(bytes);
                string salt = Convert.ToBase64String(bytes).ToUpper();

                //hashing
                using (var msha256 = new SHA256Managed())
                {
                    string concat = session + salt;
                    var hash = msha256.ComputeHash(Encoding.Default.GetBytes(concat));
                    var hashString = Convert.ToBase64String(hash);
                    sessSalt = hashString + salt;
                }
                // The auth header is the freshly salted session hash and the stored auth token
                // joined by a colon, built the same way as in the login request.
                authHeader = $"{sessSalt}:{authToken}";
            }

            string responseString = null;

            var platform = DeviceInfo.Platform == DevicePlatform.iOS ? "iOS" : "Android";
            var version = DeviceInfo.VersionString;
            var app = AppInfo.VersionString;
            var device = Preferences.Get("clientID", string.Empty);
            // If no client ID exists yet, a new GUID is created and saved so later requests reuse
            // the same device ID.
            if (string.IsNullOrWhiteSpace(device))
            {
                device = Guid.NewGuid().ToString();
                Preferences.Set("clientID", device);
            }
            string devToken = Preferences.Get("PushDeviceToken", null);

            string URL = $"https://www.vacancyhub.example/services/MobileAppService.svc/RegisterPushToken?platformType={platform}&platformVersion={version}&appVersion={app}&deviceID={device}&pushToken={devToken}";


            //push token register
            for (int i = 0; (responseString == null && i < 3); i++)
            {
                // Same three-attempt retry as login, stopping at the first non-null reply, with a
                // fresh request object for each attempt.
                HttpWebRequest RTRrequest = (HttpWebRequest)WebRequest.Create(URL);
                RTRrequest.Timeout = 30000;
                if (logStatus)
                {
                    RTRrequest.Headers.Add("x-jsclient", clientID);
                    RTRrequest.Headers.Add("x-jsauth", authHeader);
                }

                responseString = SendRequest(RTRrequest);
            }

            if (!String.IsNullOrEmpty(responseString))
            {
                bool result;
                using (var stream = new MemoryStream(new UTF8Encoding().GetBytes(responseString)))
                {
                    // The reply is read as a serialized bool; a SerializationException is written
                    // to the console and otherwise ignored.
                    DataContractSerializer serializer = new DataContractSerializer(typeof(bool));

                    try
                    {
                        result = (bool)serializer.ReadObject(stream);
                    }
                    catch (SerializationException serEx)
                    {
                        Console.WriteLine(serEx.Message);
                    }
                }
            }
        }
    }
}
