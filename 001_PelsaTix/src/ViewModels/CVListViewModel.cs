/*
 * Shows the signed-in user's CVs and lets them delete one or pick a file to upload. When a session
 * exists, the constructor starts GetCVList on a background task. GetCVList signs a request with
 * stored preferences, tries it up to three times, reads the XML reply and fills CvList on the main
 * thread, newest first. DeleteCV signs its request the same way and drops the item from CvList
 * after a non-empty reply. UploadCV picks a file and checks its extension and size. IsBusy stays
 * true from construction until GetCVList ends, and HasCV follows whether CvList has entries.
 */
using PelsaTix.Models;
using MvvmHelpers.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using Xamarin.Essentials;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Net;
using System.Threading.Tasks;
using PelsaTix.Resources.TextResourcing;
using com.LanvoTo.CVService;
using PelsaTix.Helpers;

namespace PelsaTix.ViewModels
{
    public class CVListViewModel : ViewModelBase
    {
        private ObservableCollection<CVModel> _cvList;
        /// <summary>
        /// Backs HasCV. It becomes true only after GetCVList adds at least one item, and false only
        /// when DeleteCV removes the last one.
        /// </summary>
        private bool _hasCV;

        public ObservableCollection<CVModel> CvList
        {
            get { return _cvList; }
            set
            {
                _cvList = value;
                OnPropertyChanged();
            }
        }

        public bool HasCV
        {
            get => _hasCV; set
            {
                _hasCV = value;
                OnPropertyChanged();
            }
        }

        public AsyncCommand<CVModel> DeleteCVCommand { get; }
        public AsyncCommand UploadCVCommand { get; }

        public CVListViewModel()
        {
            // IsBusy is raised before the login check so the busy state covers the whole load. It
            // is cleared right below for a logged-out user, or at the end of GetCVList otherwise.
            IsBusy = true;

            CvList = new ObservableCollection<CVModel>();

            CheckLoginStatus();

            // GetCVList runs on a thread-pool task, so its synchronous request calls stay off the
            // UI thread and the constructor returns at once. Because GetCVList is async void, the
            // task itself completes at the method's first await.
            if (LoggedIn)
                new Task(GetCVList).Start();
            else IsBusy = false;

            Title = Mobile.cvPlural;

            DeleteCVCommand = new AsyncCommand<CVModel>(DeleteCV);
            UploadCVCommand = new AsyncCommand(UploadCV);
        }

        public void OnAppearing()
        {
            base.OnAppearing();
        }

        public void OnDisappearing()
        {
            
        }

        public async Task DeleteCV(CVModel cv)
        {
            if (cv == null)
                return;

            string signatureBase64 = null;
            string sessionID = Preferences.Get("sessionID", string.Empty);
            string clientID = Preferences.Get("clientID", string.Empty);
            string authToken = Preferences.Get("authToken", string.Empty);

            // The nonce has as many random bytes as the session ID has characters. For example, a
            // 32-character ID gives 32 bytes, which Base64 turns into 44 characters before
            // upper-casing.
            byte[] bytes = new byte[sessionID.Length];

            var rng = new RNGCryptoServiceProvider();

            rng.GetBytes(bytes);
            var nonceBase64 = Convert.ToBase64String(bytes).ToUpper();

            using (SHA256Managed sha256 = new SHA256Managed())
            {
                var sessionIDandNonce = sessionID + nonceBase64;

                // The signature is Base64 of SHA-256 over the session ID plus the nonce, with the
                // same upper-cased nonce appended. The 32-byte digest gives 44 characters and the
                // nonce follows it; the header then joins this to the auth token with a colon.
                signatureBase64 = Convert.ToBase64String(sha256.ComputeHash(System.Text.Encoding.Default.GetBytes(sessionIDandNonce))) + nonceBase64;
            }

            var xJsAuth = string.Format("{0}:{1}", signatureBase64, authToken);

            String fetchData = null;

            var url = string.Format("https://www.careers-portal.example/services/CVService.svc" + "/Delete?id={0}", cv.Id);

            try
            {
                // Up to three attempts are made, stopping as soon as SendRequest returns anything
                // non-null. An empty string also ends the loop, but the check below then skips it.
                for (var i = 0; fetchData == null && i < 3; ++i)
                {
                    var request = (HttpWebRequest)WebRequest.Create(url);

                    request.Headers.Add("x-jsclient", clientID);
                    request.Headers.Add("x-jsauth", xJsAuth);
                    request.Timeout = 30 * 1000;

                    fetchData = SendRequest(request);
                }

                if (!string.IsNullOrEmpty(fetchData))
                {
                    bool result;

                    using (MemoryStream memStream = new MemoryStream(new UTF8Encoding().GetBytes(fetchData)))
                    {
                        var deserializer = new DataContractSerializer(typeof(bool));

                        result = (bool)deserializer.ReadObject(memStream);
                    }

                    // Removal follows any reply that reads as a bool. A reply that fails to read
                    // throws into the catch below and leaves the list as it was.
                    CvList.Remove(cv);

                    if (CvList.Count == 0)
                        HasCV = false;
                }
            }
            catch (Exception ex)
            {

            }
        }

        public async Task UploadCV()
        {
            var fileTypes = new FilePickerFileType(new Dictionary<DevicePlatform, IEnumerable<string>>
            {
                { DevicePlatform.iOS, new[] { "application/pdf", "application/msword" } },
                { DevicePlatform.Android, new[] { "application/pdf", "application/msword" } },
            });

            var options = new PickOptions
            {
                PickerTitle = "Please select your CV to upload",
                FileTypes = fileTypes
            };

            try
            {
                var result = await FilePicker.PickAsync();

                if (result != null)
                {
                    // The check looks only at the file name's ending and ignores case, so
                    // "Resume.PDF" and "notes.TXT" pass while "photo.jpg" gets the format popup.
                    if (result.FileName.EndsWith("docx", StringComparison.OrdinalIgnoreCase) ||
                        result.FileName.EndsWith("doc", StringComparison.OrdinalIgnoreCase) ||
                        result.FileName.EndsWith("pdf", StringComparison.OrdinalIgnoreCase) ||
                        result.FileName.EndsWith("txt", StringComparison.OrdinalIgnoreCase))
                    {
                        var stream = await result.OpenReadAsync();

                        int sizeOfMemoryStream = 0;

                        // The whole file is copied into memory to measure its length. 2097152 is 2
                        // × 1024 × 1024 bytes, so a file of exactly that size passes and one byte
                        // more shows the size popup.
                        using (var memStream = new MemoryStream())
                        {
                            stream.CopyTo(memStream);

                            sizeOfMemoryStream = memStream.ToArray().Length;
                        }

                        if (sizeOfMemoryStream > 2097152)
                        {
                            Popup.StartPopup("The chosen file is bigger than 2MB");

                            return;
                        }
                    }
                    else
                    {
                        Popup.StartPopup("The chosen file was not in a suitable format");
                    }
                }
            }
            catch (Exception ex)
            {
                // The user canceled or something went wrong
            }

        }

        /// <summary>
        /// Started from the constructor on a background task, this builds the same signed headers
        /// as DeleteCV and asks the CV service for the full list.
        /// </summary>
        public async void GetCVList()
        {
            string signatureBase64 = null;
            string sessionID = Xamarin.Essentials.Preferences.Get("sessionID", string.Empty);
            string clientID = Xamarin.Essentials.Preferences.Get("clientID", string.Empty);
            string authToken = Xamarin.Essentials.Preferences.Get("authToken", string.Empty);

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

                    fetchData = SendRequest(request);
                }

                if (!string.IsNullOrEmpty(fetchData))
                {
                    CVItem[] response;

                    using (MemoryStream memStream = new MemoryStream(new UTF8Encoding().GetBytes(fetchData)))
                    {
                        var deserializer = new DataContractSerializer(typeof(CVItem[]));

                        response = (CVItem[])deserializer.ReadObject(memStream);
                    }

                    // CvList feeds the page, so items are added on the main thread. Entries are
                    // sorted by CVDate descending, null entries are skipped, and items are
                    // appended to whatever the collection already holds.
                    await MainThread.InvokeOnMainThreadAsync(() =>
                    {
                        foreach (var item in response.ToList<CVItem>().OrderByDescending(x => x.CVDate))
                        {
                            if (item != null)
                                CvList.Add(new CVModel(item));
                        }

                        if (CvList.Count > 0)
                            HasCV = true;
                    });
                }
            }
            catch(Exception ex)
            {
               
            }

            // IsBusy is cleared after the try block, so the busy state ends even when the request
            // or deserialization throws.
            IsBusy = false;
        }
    }
}
