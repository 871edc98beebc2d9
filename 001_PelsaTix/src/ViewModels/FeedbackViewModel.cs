/*
 * Validates user feedback and sends it to a mobile app service. OnSendClicked checks the message,
 * and for signed-out users the email, then builds an AppFeedback with app and device details. It
 * sends the item through FeedbackAuth when LoggedIn is true and through Feedback otherwise. Both
 * senders serialize the item to XML with DataContractSerializer, POST it with up to three
 * attempts, and report whether any reply came back. FeedbackAuth also adds a client id header and
 * a salted session hash header built from values kept in Preferences, and the boolean properties
 * drive the validation and result messages shown in the view.
 */
using com.LanvoTo.MobileAppService;
using PelsaTix.Helpers;
using MonkeyCache.FileStore;
using System;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using MvvmHelpers.Commands;
using Xamarin.Essentials;

namespace PelsaTix.ViewModels
{
    public class FeedbackViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing fields for the bound flags below; each setter raises change notification on
        /// every assignment.
        /// </summary>
        private bool _emailValid;
        private bool _success;
        private bool _emptyEmail;
        private bool _validMsg;
        private bool _showEmail;
        private bool _showDetail;

        public AsyncCommand SendFeedbackCommand { get; }

        /// <summary>
        /// Plain auto-properties with no change notification: the view writes them and
        /// OnSendClicked reads them.
        /// </summary>
        public string Email { get; set; }
        public string Msg { get; set; }

        public bool ShowEmail
        {
            get => _showEmail;
            set
            {
                _showEmail = value;
                OnPropertyChanged(nameof(ShowEmail));
            }
        }

        public bool ShowDetail
        {
            get => _showDetail;
            set
            {
                _showDetail = value;
                OnPropertyChanged(nameof(ShowDetail));
            }
        }

        public bool EmailValid
        {
            get => _emailValid;
            set
            {
                _emailValid = value;
                OnPropertyChanged(nameof(EmailValid));
            }
        }

        public bool Success
        {
            get => _success;
            set
            {
                _success = value;
                OnPropertyChanged(nameof(Success));
            }
        }

        public bool EmptyEmail
        {
            get => _emptyEmail;
            set
            {
                _emptyEmail = value;
                OnPropertyChanged(nameof(EmptyEmail));
            }
        }

        public bool ValidMsg
        {
            get => _validMsg;
            set
            {
                _validMsg = value;
                OnPropertyChanged(nameof(ValidMsg));
            }
        }

        public FeedbackViewModel()
        {
            SendFeedbackCommand = new AsyncCommand(OnSendClicked);
        }

        public void OnAppearing()
        {
            CheckLoginStatus();
            base.OnAppearing();
        }

        async Task OnSendClicked()
        {
            EmptyEmail = true;
            // ValidMsg is reset to true on each send, so an earlier failure is cleared before the
            // checks run again.
            ValidMsg = true;

            // A null Msg becomes the empty string and other text is trimmed, so a message made
            // only of spaces counts as empty.
            var msg = "";
            if (Msg != null)
            {
                msg = Msg.Trim();
            }

            // Email is required only when signed out, so a signed-in user can send without one.
            // Both checks are flagged before returning, so the view can show both messages at
            // once.
            if ((!LoggedIn && string.IsNullOrEmpty(Email)) || (string.IsNullOrEmpty(msg)))
            {                
                if (!LoggedIn && string.IsNullOrEmpty(Email))
                {
                    EmailValid = false;
                }

                if (string.IsNullOrEmpty(msg))
                {
                    ValidMsg = false;
                }
                return;
            }

            var item = new AppFeedback();
            item.AppVersionInfo = AppInfo.VersionString;
            item.BrandID = 1;
            item.PlatformInfo = DeviceInfo.Model;
            // VersionInfo joins the platform name and the OS version with no separator between
            // them; BrandID is fixed at 1.
            item.VersionInfo = $"{DeviceInfo.Platform.ToString()}{DeviceInfo.VersionString}";
            item.FeedbackDetails = msg;

            // Success is set only when the server answered; both send methods swallow network
            // failures.
            if (LoggedIn)
            {
                Success = FeedbackAuth(item);
            }
            else if (IsEmailValid(Email))
            {
                // Email is attached only on the signed-out path; when IsEmailValid rejects it,
                // nothing is sent and Success keeps its previous value.
                item.FeedbackEmail = Email;
                Success = Feedback(item);
            }
        }

        /// <summary>
        /// Sends the item to the authenticated feedback endpoint using session values read from
        /// Preferences; absent keys read as empty strings.
        /// </summary>
        public bool FeedbackAuth(AppFeedback item)
        {
            string strHashData = null;
            string sessionId = Preferences.Get("sessionID", string.Empty);
            string clientID = Preferences.Get("clientID", string.Empty);
            string staticString = Preferences.Get("authToken", string.Empty);

            // The salt's length in bytes equals the session id's character count, and a
            // cryptographic random generator fills it, so each call yields a different signature.
            // Example: a 24-character session id gives 24 random bytes, which Base64 renders as 32
            // characters before upper-casing.
            byte[] saltBytes = new byte[sessionId.Length];
            new RNGCryptoServiceProvider().GetBytes(saltBytes);
            var saltPart = Convert.ToBase64String(saltBytes).ToUpper();

            using (SHA256Managed sha256 = new SHA256Managed())
            {
                // The signature is the Base64 of SHA-256 over sessionId plus salt (encoded with
                // Encoding.Default), followed by the same salt text. A SHA-256 digest is 32 bytes,
                // so its Base64 is 44 characters; with the 32-character salt above, the result is
                // 76 characters.
                string hashData = sessionId + saltPart;
                strHashData = Convert.ToBase64String(sha256.ComputeHash(Encoding.Default.GetBytes(hashData))) + saltPart;
            }

            // The auth header value is the hash-plus-salt string, a colon, then the stored auth
            // token.
            var signatureData = $"{strHashData}:{staticString}";
            string responseFeedback = null;
            string payload = null;

            // Serializes the item to an XML string in memory. The Seek back to the start is
            // required; without it the reader starts at the end and returns an empty payload.
            using (MemoryStream ms = new MemoryStream())
            {
                var dcs = new DataContractSerializer(typeof(AppFeedback));
                dcs.WriteObject(ms, item);
                ms.Seek(0, System.IO.SeekOrigin.Begin);
                using (StreamReader sr = new StreamReader(ms))
                {
                    payload = sr.ReadToEnd();
                }
            }

            var serviceUrl = $"https://www.jobboard.example/services/MobileAppService.svc/AuthFeedback";

            try
            {
                // Makes up to three attempts and ends on the first non-null reply, while a
                // WebException ends all attempts. A new request is built and the body rewritten on
                // each pass, because an HttpWebRequest cannot be reused once it has been sent.
                for (int i = 0; (responseFeedback == null) && (i < 3); i++)
                {
                    var webRequest = (HttpWebRequest)WebRequest.Create(serviceUrl);
                    webRequest.Headers.Add("x-jsclient", clientID);
                    webRequest.Headers.Add("x-jsauth", signatureData);

                    webRequest.Method = "POST";
                    webRequest.ContentType = "text/xml";
                    webRequest.Timeout = 30000;

                    using (StreamWriter sw = new StreamWriter(webRequest.GetRequestStream()))
                    {
                        sw.Write(payload);
                    }
                    responseFeedback = SendRequest(webRequest);
                }
            }
            catch (WebException webEx)
            {
                System.Console.WriteLine("");
            }
            // Returns true for any non-null reply, whatever its content; IsBusy is cleared on both
            // outcomes.
            IsBusy = false;
            return responseFeedback != null;
        }

        /// <summary>
        /// Same flow as FeedbackAuth without the auth headers; OnSendClicked sets FeedbackEmail on
        /// the item before calling.
        /// </summary>
        public bool Feedback(AppFeedback item)
        {
            string responseObj = null;
            string payload = null;

            using (MemoryStream ms = new MemoryStream())
            {
                var dcs = new DataContractSerializer(typeof(AppFeedback));
                dcs.WriteObject(ms, item);
                ms.Seek(0, System.IO.SeekOrigin.Begin);
                using (StreamReader sr = new StreamReader(ms))
                {
                    payload = sr.ReadToEnd();
                }
            }

            var serviceUrl = $"https://www.jobboard.example/services/MobileAppService.svc/Feedback";

            try
            {
                for (int i = 0; (responseObj == null) && (i < 3); i++)
                {
                    var webRequest = (HttpWebRequest)WebRequest.Create(serviceUrl);
                    webRequest.Method = "POST";
                    webRequest.ContentType = "text/xml";
                    webRequest.Timeout = 30000;

                    using (StreamWriter sw = new StreamWriter(webRequest.GetRequestStream()))
                    {
                        sw.Write(payload);
                    }
                    responseObj = SendRequest(webRequest);
                }
            }
            catch (WebException webEx)
            {
                System.Console.WriteLine("");
            }
            IsBusy = false;
            return responseObj != null;
        }

        public bool IsEmailValid(string email)
        {
            try
            {
                var mailAddress = new System.Net.Mail.MailAddress(email);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
