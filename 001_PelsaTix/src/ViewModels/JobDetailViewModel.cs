/*
 * Backs the job-details screen. The constructor stores only the job id in `JobModel` and checks
 * the cached saved-jobs list to set `IsSaved`. `LoadItem` then replaces `JobModel` with the full
 * job, taken either from the MonkeyCache `Barrel` entry keyed by the id or from an HTTP request
 * whose reply is cached for 60 minutes. All network calls share the same pattern: up to three
 * `SendRequest` attempts, stopping at the first non-null reply, followed by
 * `DataContractSerializer` reading the XML. Saving and unsaving rewrite the "SavedJobs" XML list
 * in the `Barrel` and stamp "SavedJobsChange" with the current time.
 */
using PelsaTix.Models;
using MvvmHelpers.Commands;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using PelsaTix.Views;
using MonkeyCache.FileStore;
using System.Text;
using System.Runtime.Serialization;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using Newtonsoft.Json;
using PelsaTix.Helpers;
using com.LanvoTo.JobService;

namespace PelsaTix.ViewModels
{
    public class JobDetailViewModel : ViewModelBase
    {
        private FullJobItem _jobModel;
        /// <summary>
        /// Holds at least the job `Id` from construction onwards. `LoadItem` replaces the whole
        /// object, and the setter raises the change notification for bindings.
        /// </summary>
        public FullJobItem JobModel
        {
            get => _jobModel;
            set
            {
                _jobModel = value;
                OnPropertyChanged("JobModel");
            }
        }

        private bool _isSaved;
        public bool IsSaved
        {
            get => _isSaved;
            set
            {
                _isSaved = value;
                OnPropertyChanged("IsSaved");
            }
        }

        private bool _showSave;
        public bool ShowSave
        {
            get => _showSave;
            set
            {
                _showSave = value;
                OnPropertyChanged("ShowSave");
            }
        }

        public List<SavedJobModel> AllSavedJobs { get; set; }

        public AsyncCommand<string> ApplyCommand { get; }
        public AsyncCommand ExternalApplyCommand { get; }
        public AsyncCommand ShareJobCommand { get; }
        public AsyncCommand GoBackCommand { get; }
        public AsyncCommand<JobItem> SaveJobCommand { get; }
        public AsyncCommand<JobItem> UnSaveJobCommand { get; }

        public JobDetailViewModel(string jobId, bool isSavedJobs)
        {
            JobModel = new FullJobItem();
            JobModel.Id = jobId;
            ApplyCommand = new AsyncCommand<string>(ApplyClicked);
            ExternalApplyCommand = new AsyncCommand(ExternalApplyClicked);
            ShareJobCommand = new AsyncCommand(ShareJobClicked);
            GoBackCommand = new AsyncCommand(GoBack);            
            SaveJobCommand = new AsyncCommand<JobItem>(OnJobSave);
            
            // The save option is hidden when the page is opened from the saved-jobs list and shown
            // otherwise.
            ShowSave = isSavedJobs == true ? false : true;

            // `GetSavedJobs` always assigns a list, empty when the key is missing or reading
            // fails, so the `FirstOrDefault` below never runs on null.
            GetSavedJobs();
            if (AllSavedJobs.FirstOrDefault(x => x.Id == jobId) == null)
            {
                IsSaved = false;
            }
            else
            {
                IsSaved = true;
            }
        }


        /// <summary>
        /// `new` hides rather than overrides the base member, so this runs only through a
        /// `JobDetailViewModel` reference, as `JobDetailPage` calls it. It only forwards to the
        /// base.
        /// </summary>
        public new void OnAppearing()
        {            
            base.OnAppearing();
        }

        /// <summary>
        /// Runs synchronously and blocks its caller while requests are made. If both the cache and
        /// the network fail, the returned `JobModel` is the one already held, which may carry only
        /// the id.
        /// </summary>
        public FullJobItem LoadItem(string itemId)
        {
            if (!Barrel.Current.IsExpired(key: itemId))
            {
                try
                {
                    // The cached value is the raw XML reply stored by the network branch below, so
                    // it is parsed the same way.
                    var data = Barrel.Current.Get<string>(key: itemId);

                    Job job = null;
                    using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(data)))
                    {
                        var serializer = new DataContractSerializer(typeof(Job));
                        job = (Job)serializer.ReadObject(stream);
                    }
                    JobModel = new FullJobItem(job);
                }
                catch
                {
                    // Removing the unreadable entry makes the next call take the network branch.
                    Barrel.Current.Empty(key: itemId);
                    Popup.StartPopup("Unable to get job details");
                }
            }
            else
            {
                try
                {

                    string response = null;
                    // The loop ends at the first non-null reply or after three attempts. For
                    // example, replies of null, null, then text use the third reply, while three
                    // nulls leave `response` null.
                    for(int i = 0; response == null && i < 3; i++)
                    {
                        HttpWebRequest req = (HttpWebRequest)WebRequest.Create("https://www.lanvoto.com/services/JobService.svc/Get?id=" + itemId);
                        req.Timeout = 30000;
                        response = SendRequest(req);

                    }
                    
                    // An empty reply is treated like no reply at all.
                    if (!string.IsNullOrEmpty(response))
                    {

                        Job job = null;
                        using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(response)))
                        {
                            var serializer = new DataContractSerializer(typeof(Job));
                            job = (Job)serializer.ReadObject(stream);
                            // The entry is keyed by the `JobID` in the reply, not by `itemId`, so
                            // a later cache hit needs the two to match.
                            Barrel.Current.Add(job.JobID, response, expireIn: TimeSpan.FromMinutes(60));
                        }
                        JobModel = new FullJobItem(job);
                    }
                    else
                    {
                        Popup.StartPopup("Error occured");
                    }

                }
                catch (Exception ex)
                {
                }
            }

            // Reached on every path because both catch blocks swallow their exceptions.
            IsBusy = false;
            return JobModel;
        }

        /// <summary>
        /// The command parameter becomes the title passed on to `JobApplyPage`.
        /// </summary>
        public async Task ApplyClicked(string title)
        {
            if (JobModel == null)
                return;

            await Application.Current.MainPage.Navigation.PushAsync(new JobApplyPage(JobModel.Id, title));
        }

        /// <summary>
        /// Asks the service whether this job can be applied to elsewhere. When `CanApply` is true,
        /// the returned form address opens in the system browser. Any exception, including a
        /// malformed address thrown by the `Uri` constructor, ends in the catch, and no popup is
        /// shown.
        /// </summary>
        public async Task ExternalApplyClicked()
        {
            try
            {
                string response = null;

                for(int i = 0; response == null && i < 3; i++)
                {
                    // Uses the same three-attempt loop as `LoadItem`, with a fixed `src` query
                    // value.
                    HttpWebRequest req = (HttpWebRequest)WebRequest.Create("https://www.lanvoto.com/services/JobAppService.svc/Get?id=" + JobModel.Id + "&src=TestApp");
                    req.Timeout = 30000;
                    response = SendRequest(req);

                }
                    
                if (!string.IsNullOrEmpty(response))
                {
                com.lanvoto.JobAppService.JobAppDetail jobAppResult = null;
                    using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(response)))
                    {
                        var serializer = new DataContractSerializer(typeof(com.lanvoto.JobAppService.JobAppDetail));
                    jobAppResult = (com.lanvoto.JobAppService.JobAppDetail)serializer.ReadObject(stream);
                    }

                    if (jobAppResult.CanApply)
                    {
                        await Browser.OpenAsync(new System.Uri(jobAppResult.ExternalAppForm), BrowserLaunchMode.SystemPreferred);
                    }
                    else
                    {
                        Popup.StartPopup("Unable to retrieve external page");
                    }
                }
                else
                {
                    Popup.StartPopup("Unable to retrieve external page");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("");
            }
        }


        /// <summary>
        /// Connectivity is checked before the email popup opens and again after it closes, since
        /// the popup can stay open while the connection changes. The popup result is a pair of the
        /// button pressed and the entered address.
        /// </summary>
        public async Task ShareJobClicked()
        {
            CheckLoginStatus();
            if (!IsNotConnected)
            {
                var popup = new EmailJobPage("", Resources.TextResourcing.Mobile.ResourceManager.GetString("enterEmail"), EmailJobViewModel.EnumInputType.OkCancelWithInput);
                popup.Animation = new ScaleAnimation
                {
                    PositionIn = MoveAnimationOptions.Bottom,
                    PositionOut = MoveAnimationOptions.Bottom,
                    DurationIn = 400,
                    DurationOut = 300
                };
                await PopupNavigation.Instance.PushAsync(popup);
                var output = await popup.PopupClosedTask;
                if (output != null && output.Item1 == EmailJobViewModel.EnumOutputType.Ok && !string.IsNullOrEmpty(output.Item2))
                {
                    if (!IsNotConnected)
                    {
                        // `SendJob` is synchronous, so this call blocks until its attempts finish.
                        var sent = SendJob(output.Item2);
                        await Task.Delay(1000);
                        if (sent)
                            Popup.StartPopup(Resources.TextResourcing.Mobile.ResourceManager.GetString("jobDetailsEmailed"));
                        else
                            Popup.StartPopup("Failed to email the job details");
                    }
                    else
                    {
                        await Task.Delay(1000);
                        ShowNoInternetPop();
                    }
                }
            }
            else
            {
                await Task.Delay(1000);
                ShowNoInternetPop();
            }
        }

        public async Task GoBack()
        {
            await Application.Current.MainPage.Navigation.PopAsync();
        }

        /// <summary>
        /// True once the service answered. Exceptions are swallowed and give false, as does no
        /// answer after three attempts.
        /// </summary>
        public bool SendJob(string email)
        {
            try
            {
                string response = null;
                for(int i = 0; response == null && i < 3; i++)
                {
                    HttpWebRequest req = (HttpWebRequest)WebRequest.Create(string.Format("https://www.lanvoto.com/services/JobService.svc/Send?id={0}&brandID=1&recipient={1}", JobModel.Id, Uri.EscapeDataString(email)));
                    req.Timeout = 30000;
                    response = SendRequest(req);

                }
                return response != null;
            }
            catch (Exception ex)
            {

            }
            return false;
        }

        /// <summary>
        /// Builds the authenticated variant of the send request from values stored in
        /// `Preferences`. A fresh random handshake is hashed together with the session id, and the
        /// result is sent in the `x-jsauth` header as "key:authToken", with the client id in
        /// `x-jsclient`.
        /// </summary>
        public void SendJobLoggedIn()
        {
            string key = null;

            string sessionID = Preferences.Get("sessionID", string.Empty);
            string clientID = Preferences.Get("clientID", string.Empty);
            string authToken = Preferences.Get("authToken", string.Empty);


            // The number of random bytes equals the session id's length in characters; a
            // 32-character session id gives 32 bytes and a 44-character Base64 handshake.
            byte[] shake = new byte[sessionID.Length];
            RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
            rng.GetBytes(shake);
            string handShake = Convert.ToBase64String(shake).ToUpper();
            using (var sha = new SHA256Managed())
            {
                string stringToHash = sessionID + handShake;
                // A SHA-256 digest is 32 bytes, so the key is 44 Base64 characters of digest
                // followed by the handshake. The upper-cased handshake is used both in the hash
                // and in the suffix, so the two copies match.
                key = Convert.ToBase64String(sha.ComputeHash(Encoding.Default.GetBytes(stringToHash))) + handShake;
            }

            string authHeader = string.Format("{0}:{1}", key, authToken);

            string response = null;
            string url = string.Format("https://www.lanvoto.com/services/JobService.svc/SendAuth?id={0}&brandID=1", JobModel.Id);
            try
            {
                for (int i = 0; response == null && i < 3; i++)
                {
                    HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
                    req.Headers.Add("x-jsclient", clientID);
                    req.Headers.Add("x-jsauth", authHeader);
                    req.Timeout = 30000;
                    response = SendRequest(req);

                }
                
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Starts from an empty list so that a missing key or a failed read never leaves
        /// `AllSavedJobs` null.
        /// </summary>
        private void GetSavedJobs()
        {
            AllSavedJobs = new List<SavedJobModel>();
            try
            {
                if (Barrel.Current.Exists("SavedJobs"))
                {

                    var data = Barrel.Current.Get<string>(key: "SavedJobs");

                    List<SavedJobModel> jobs = new List<SavedJobModel>();
                    using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(data)))
                    {
                        var serializer = new DataContractSerializer(typeof(List<SavedJobModel>));
                        jobs = (List<SavedJobModel>)serializer.ReadObject(stream);

                        AllSavedJobs = jobs;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("");
            }
        }

        /// <summary>
        /// Re-reads the list from the `Barrel` rather than using `AllSavedJobs`. It uses `Exists`
        /// and `Get` instead of an expiry check, so a stored list is read whatever its expiry time.
        /// </summary>
        public async Task OnJobSave(JobItem item)
        {
            if (item == null) return;
            var newItem = new SavedJobModel(item);
            try
            {
                List<SavedJobModel> jobs = new List<SavedJobModel>();

                if (Barrel.Current.Exists("SavedJobs"))
                {

                    var data = Barrel.Current.Get<string>(key: "SavedJobs");

                    using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(data)))
                    {
                        var serializer = new DataContractSerializer(typeof(List<SavedJobModel>));
                        jobs = (List<SavedJobModel>)serializer.ReadObject(stream);
                    }

                }

                // Jobs are compared by `Id` only, so saving the same job twice shows a message
                // instead of adding a duplicate.
                if (jobs.Where(x => (x.Id == item.Id)).ToList().Count == 0)
                {
                    jobs.Add(newItem);

                    string xmlstr;
                    using (MemoryStream stream = new MemoryStream())
                    {
                        var DCS = new DataContractSerializer(typeof(List<SavedJobModel>));
                        DCS.WriteObject(stream, jobs);

                        stream.Seek(0, SeekOrigin.Begin);

                        using (StreamReader xr = new StreamReader(stream))
                        {
                            xmlstr = xr.ReadToEnd();
                        }
                    }

                    // Writes the whole list back as one XML string under the same key.
                    Barrel.Current.Add("SavedJobs", xmlstr, expireIn: TimeSpan.Zero);
                    Popup.StartPopup("Saved");
                    IsSaved = true;
                }
                else
                {
                    Popup.StartPopup("You have this job saved already");
                }
                // Stamped whether or not the job was added, on every call that gets this far
                // without an exception.
                Barrel.Current.Add("SavedJobsChange", DateTime.Now, expireIn: TimeSpan.Zero);
            }
            catch (Exception ex)
            {
                Console.WriteLine("");
            }

        }

        /// <summary>
        /// Removes the job by `Id` from the list read at construction and writes that list back in
        /// full, replacing whatever "SavedJobs" held.
        /// </summary>
        public async Task OnJobUnSave(JobItem item)
        {
            var newItem = new SavedJobModel(item);
            AllSavedJobs = AllSavedJobs.Where(x => (x.Id != item.Id)).ToList();
            IsSaved = false;
            string xmlUnsaveStr;
            using (MemoryStream stream = new MemoryStream())
            {
                var DCS = new DataContractSerializer(typeof(List<SavedJobModel>));
                DCS.WriteObject(stream, AllSavedJobs);

                stream.Seek(0, SeekOrigin.Begin);

                using (StreamReader xr = new StreamReader(stream))
                {
                    xmlUnsaveStr = xr.ReadToEnd();
                }
            }

            Barrel.Current.Add("SavedJobs", xmlUnsaveStr, expireIn: TimeSpan.Zero);

            // Stamped the same way as in `OnJobSave`.
            Barrel.Current.Add("SavedJobsChange", DateTime.Now, expireIn: TimeSpan.Zero);

        }
    }
}
