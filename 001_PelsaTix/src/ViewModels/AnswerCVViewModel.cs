/*
 * Lets a signed-in user pick one of their stored CVs, or upload a new file, for a job application,
 * then hands the result back to the previous page. The constructor starts a background fetch of
 * the CV list. That fetch signs a request from stored preferences, deserializes the reply and adds
 * each CV to CvList on the main thread. Tapping a CV toggles a single selection and copies it into
 * JobApp.CV. Save and a successful upload both send JobApp on the "AnswerQuestions" message before
 * popping the page.
 */
using System;
using Xamarin.Essentials;
using System.Collections.Generic;
using System.Text;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security.Cryptography;
using System.Net;
using System.IO;
using System.Runtime.Serialization;
using com.LanvoTo.CVService;
using System.Net.Security;
using Xamarin.Forms;
using System.Threading.Tasks;
using PelsaTix.Views;
using PelsaTix.Models;

namespace PelsaTix.ViewModels
{
    public class AnswerCVViewModel : ViewModelBase
    {
        public AnswerCVViewModel(JobApplyModel model)
        {
            CvList = new ObservableCollection<CVModel>();
            // LoggedIn is read right after this call, so CheckLoginStatus has to run before the
            // branch below.
            CheckLoginStatus();
            if (LoggedIn)
            {
                // The CV list is fetched on a separate task so the constructor does not wait on up
                // to three network attempts; results are added to CvList on the main thread.
                var t = new System.Threading.Tasks.Task(() =>
                {
                    // When the application has no CV attached yet, an empty name is passed
                    // instead.
                    GetCVList(model.CV != null ? model.CV.Name : "");
                });
                t.Start();
                Title = Resources.TextResourcing.Mobile.selectACV;
            }
            else
            {
                HasCVs = false;
                Title = Resources.TextResourcing.Mobile.uploadACV;
            }
            CVCommand = new MvvmHelpers.Commands.AsyncCommand<CVModel>(CVClicked);
            SaveCommand = new MvvmHelpers.Commands.AsyncCommand(SaveCVClicked);
            UploadCVCommand = new MvvmHelpers.Commands.AsyncCommand(UploadCV);
            // JobApp is assigned last: the command handlers read it, while the background fetch
            // uses the model argument directly.
            JobApp = model;
        }
        #region Variables
        /// <summary>
        /// The CV list from server
        /// </summary>
        private ObservableCollection<CVModel> _cvList;

        /// <summary>
        /// currently selected CV
        /// </summary>
        private CVModel _selectedCV;

        /// <summary>
        /// Value to determine whether to display the current list or uploader
        /// </summary>
        private bool _hasCVs;
        #endregion
        #region Properties
        /// <summary>
        /// sets the selected CV
        /// </summary>
        public CVModel SelectedCV
        {
            get { return _selectedCV; }
            set
            {
                _selectedCV = value;
                OnPropertyChanged(nameof(SelectedCV));
            }
        }

        /// <summary>
        /// sets the list of CVs
        /// </summary>
        public ObservableCollection<CVModel> CvList
        {
            get { return _cvList; }
            set
            {
                _cvList = value;
                OnPropertyChanged(nameof(CvList));
            }
        }
        /// <summary>
        /// The JobApplyModel that is taken in from apply page
        /// </summary>
        public JobApplyModel JobApp { get; set; }
        /// <summary>
        /// Command to handle when a cv is seleceted
        /// </summary>
        public MvvmHelpers.Commands.AsyncCommand<CVModel> CVCommand { get; }
        /// <summary>
        /// Command to handle when Save is clicked
        /// </summary>
        public MvvmHelpers.Commands.AsyncCommand SaveCommand { get; }
        /// <summary>
        /// Command to handle when Upload is clicked
        /// </summary>
        public MvvmHelpers.Commands.AsyncCommand UploadCVCommand { get; }
        /// <summary>
        /// Determines if there are stored cvs
        /// </summary>
        public bool HasCVs
        {
            get { return _hasCVs; }
            set
            {
                _hasCVs = value;
                OnPropertyChanged(nameof(HasCVs));
            }
        }
        #endregion
        public void OnAppearing()
        {
            base.OnAppearing();
        }

        public void OnDisappearing()
        {

        }
        #region Command
        /// <summary>
        /// When a cv is picked, set it selected, and add to the jobApply model
        /// </summary>
        /// <param name="cv">The selected cv</param>
        /// <returns></returns>
        private async Task CVClicked(CVModel cv)
        {
            // Keeps at most one CV selected. Example: A is selected and B is tapped, so A is
            // cleared, B becomes selected and JobApp.CV becomes B. Tapping B again clears it and
            // leaves JobApp.CV as a blank CVModel.
            var i = CvList.IndexOf(cv);
            ObservableCollection<CVModel> temp = new ObservableCollection<CVModel>();
            if (cv.Selected == false)
            {
                foreach (var item in CvList)
                {
                    if (item.Id != cv.Id && item.Selected == true)
                    {
                        item.Selected = false;
                    }
                    temp.Add(item);
                }
            }
            else
            {
                temp = CvList;
            }
            // temp holds the same objects as CvList, so temp[i] is cv itself. This toggle
            // therefore also changes the cv.Selected value tested below.
            temp[i].Selected = !cv.Selected;
            // Assigning the collection raises PropertyChanged for CvList, so the bound list picks
            // up the changed selection flags.
            CvList = temp;
            if (cv.Selected)
            {
                JobApp.CV = cv;
            }
            else
            {
                // A deselection stores an empty CVModel rather than null.
                JobApp.CV = new CVModel();
            }
        }
        /// <summary>
        /// Saves the cv to the jobapplymodel
        /// </summary>
        /// <returns></returns>
        private async Task SaveCVClicked()
        {
            // The message carries the updated JobApp to the subscriber before this page is removed
            // from the navigation stack.
            MessagingCenter.Send(JobApp, "AnswerQuestions");
            await Task.Delay(100);
            await Application.Current.MainPage.Navigation.PopAsync();
        }
        #endregion
        /// <summary>
        /// Gets the CV List from server
        /// </summary>
        /// <param name="SelectedCVName">The selected </param>
        public void GetCVList(string SelectedCVName)
        {
            // IsBusy stays true through every attempt and the parsing. It is cleared at the end
            // even after an exception, because the catch block does not rethrow.
            IsBusy = true;
            string auth = null;
            string sessionID = Preferences.Get("sessionID", string.Empty);
            string clientID = Preferences.Get("clientID", string.Empty);
            string authToken = Preferences.Get("authToken", string.Empty);
            // The nonce has one random byte per character of the session ID. Example: a
            // 24-character session ID gives 24 bytes, which encode to a 32-character Base64 string
            // before upper-casing.
            byte[] nonce = new byte[sessionID.Length]; ;
            new RNGCryptoServiceProvider().GetBytes(nonce);
            var nonceStr = Convert.ToBase64String(nonce).ToUpper(); ;

            using (var sha256 = new SHA256Managed())
            {
                var str = sessionID + nonceStr;
                // The token is the Base64 SHA-256 of session ID plus nonce, followed by the nonce
                // itself. The 32-byte digest always encodes to 44 characters, so with the example
                // nonce the token is 76 characters long.
                auth = Convert.ToBase64String(sha256.ComputeHash(Encoding.Default.GetBytes(str))) + nonceStr;
            }
            // The header value is the signed token and the stored auth token joined by a colon. It
            // is built once and reused for every retry.
            var header = String.Format("{0}:{1}", auth, authToken);

            string resStr = null;
            String requestURI = string.Format("https://www.cvportal.example/services/CVService.svc/List");
            try
            {
                // Makes up to three attempts and stops as soon as SendRequest returns a non-null
                // string. Each attempt creates a fresh request with a 30-second timeout.
                for (int i = 0; (resStr == null) && (i < 3); ++i)
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(requestURI);
                    request.Headers.Add("x-jsclient", clientID);
                    request.Headers.Add("x-jsauth", header);
                    request.Timeout = 30 * 1000;
                    resStr = SendRequest(request);
                }

                // A null or empty reply after all attempts shows the uploader by setting HasCVs to
                // false.
                if (!string.IsNullOrEmpty(resStr))
                {
                    CVItem[] res;
                    using (MemoryStream memoryStream = new MemoryStream(new UTF8Encoding().GetBytes(resStr)))
                    {
                        // DataContractSerializer reads the reply as a serialized CVItem array. A
                        // reply in any other shape throws and ends up in the catch below.
                        res = (CVItem[])(
                            new DataContractSerializer(typeof(CVItem[])).ReadObject(memoryStream));
                    }
                    // Orders the CVs newest first by CVDate. HasCVs is set from the full count,
                    // including any null entries skipped in the loop.
                    var ordered = res.ToList().OrderByDescending(x => x.CVDate);
                    if (ordered.Count() == 0)
                    {
                        HasCVs = false;
                    }
                    else
                    {
                        HasCVs = true;
                    }
                    foreach (CVItem CVitem in ordered)
                    {
                        if (CVitem != null)
                        {
                            // The selected CV name is passed to each model as it is built.
                            var cvModel = new CVModel(CVitem, SelectedCVName);
                            // The fetch runs off the UI thread, so each add to the bound
                            // collection is queued onto the main thread.
                            MainThread.BeginInvokeOnMainThread(() => CvList.Add(cvModel));

                        }
                    }
                }
                else
                {
                    HasCVs = false;
                }

            }
            catch (Exception _ex)
            {
                // Any failure in the requests or parsing ends the fetch here. CvList keeps
                // whatever items were already queued.
                Console.WriteLine("");
            }
            IsBusy = false;
        }

        /// <summary>
        /// uploads a CV, and handles adding to jobApplyModel
        /// </summary>
        /// <returns></returns>
        public async Task UploadCV()
        {
            var customFileType =
    new FilePickerFileType(
        new Dictionary<DevicePlatform, IEnumerable<string>>
        {
                    { DevicePlatform.iOS, new[] { "application/pdf", "application/msword"} }, // or general UTType values
                    { DevicePlatform.Android, new[] { "application/pdf", "application/msword"} },
        });
            try
            {
                PickOptions options = new PickOptions()
                {
                    PickerTitle = "Please select your CV to upload",
                    FileTypes = customFileType,
                };
                var result = await FilePicker.PickAsync();
                if (result != null)
                {
                    // Accepts names ending in docx, doc, pdf, txt or rtf, ignoring case. Any other
                    // name shows a popup and leaves JobApp unchanged.
                    if (result.FileName.EndsWith("docx", StringComparison.OrdinalIgnoreCase) || result.FileName.EndsWith("doc", StringComparison.OrdinalIgnoreCase) || result.FileName.EndsWith("pdf", StringComparison.OrdinalIgnoreCase) || result.FileName.EndsWith("txt", StringComparison.OrdinalIgnoreCase) || result.FileName.EndsWith("rtf", StringComparison.OrdinalIgnoreCase))
                    {
                        var stream = await result.OpenReadAsync();
                        var size = 0;
                        var bs = "";
                        using (MemoryStream ms = new MemoryStream())
                        {
                            // The whole file is copied into memory and Base64-encoded before its
                            // size is checked.
                            stream.CopyTo(ms);
                            byte[] bytes = ms.ToArray();
                            size = bytes.Length;
                            bs = Convert.ToBase64String(bytes);
                        }
                        // The limit of 2097152 bytes is 2 × 1024 × 1024. Example: a 3,000,000-byte
                        // file is rejected with a popup and nothing is sent.
                        if (size > 2097152)
                        {
                            Helpers.Popup.StartPopup("The chosen file is bigger than 2MB");
                            return;
                        }

                        var c = new CVModel();
                        c.FileName = result.FileName;
                        // For "resume.pdf", FileName stays "resume.pdf" and Name becomes "resume".
                        c.Name = Path.GetFileNameWithoutExtension(result.FileName);
                        c.Base64 = bs;

                        // The uploaded CV replaces any CV chosen from the list.
                        JobApp.CV = c;

                        // Follows the same send-then-pop order as Save, so the previous page
                        // receives the uploaded CV.
                        MessagingCenter.Send(JobApp, "AnswerQuestions");
                        await Task.Delay(100);
                        await Application.Current.MainPage.Navigation.PopAsync();
                    }
                    else
                    {
                        Helpers.Popup.StartPopup("The chosen file was not in a suitable format");
                        return;
                    }
                }
            }
            catch (Exception _ex)
            {
                // A cancelled or failed pick or read lands here, and the page stays open.
                Console.WriteLine("");
            }
        }
    }
}
