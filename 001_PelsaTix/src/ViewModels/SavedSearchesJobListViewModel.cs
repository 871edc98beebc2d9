/*
 * Shows the jobs returned by running one saved search, and keeps each job's viewed, saved and
 * applied flags in step with the MonkeyCache Barrel. The constructor starts PerformInitTasks on a
 * background task. That task fetches the saved search, loads saved jobs from the cache, and queues
 * RunSavedSearch on the main thread to fill Items with the first page. LoadItemsCommand then adds
 * later pages through DoJobs or DoRestrictedJobs, paced by the Config of the last result held.
 * Viewed and saved jobs live in the Barrel as DataContractSerializer XML strings under
 * "ViewedJobs" and "SavedJobs", rewritten whole on each tap, save or unsave.
 */
using com.lanvoto.jobSearchService;
using com.lanvoto.SavedSearchService;
using PelsaTix.Helpers;
using PelsaTix.Models;
using PelsaTix.Views;
using MonkeyCache.FileStore;
using MvvmHelpers.Commands;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelsaTix.ViewModels
{
    /// <summary>
    /// State here is shared by the background init task, the main-thread listing code and the
    /// commands, so the order in which they run matters: AllSavedJobs must be loaded before any
    /// page is listed, because the listing loops read it without a null check.
    /// </summary>
    public class SavedSearchesJobListViewModel : ViewModelBase
    {
        private JobItem _selectedItem;
        private ObservableCollection<JobItem> _items;
        private bool _searchComplete;
        private bool _searching;
        private string _subTitle;
        private bool _hasResults;

        /// <summary>
        /// Bound job list. RunSavedSearch and OnAppearing replace it with a new collection, which
        /// raises the change notification, while the paging methods append to the existing
        /// instance.
        /// </summary>
        public ObservableCollection<JobItem> Items
        {
            get { return _items; }
            set
            {
                _items = value;

                OnPropertyChanged(nameof(Items));
            }
        }

        /// <summary>
        /// Set to true only once RunSavedSearch has listed the first page and set the subtitle.
        /// </summary>
        public bool SearchComplete
        {
            get { return _searchComplete; }
            set
            {
                _searchComplete = value;
                OnPropertyChanged(nameof(SearchComplete));
            }
        }

        /// <summary>
        /// Set before a further page is requested and cleared at the end of DoJobs or
        /// DoRestrictedJobs. While it is true, ExecuteLoadItemsCommand returns at once, so at most
        /// one page load runs at a time.
        /// </summary>
        public bool Searching
        {
            get { return _searching; }
            set
            {
                _searching = value;
                OnPropertyChanged(nameof(Searching));
            }
        }

        public string SubTitle
        {
            get { return _subTitle; }
            set
            {
                _subTitle = value;
                OnPropertyChanged(nameof(SubTitle));
            }
        }

        /// <summary>
        /// Becomes true as soon as RunSavedSearch adds one job, and is never reset to false in this
        /// class.
        /// </summary>
        public bool HasResults
        {
            get { return _hasResults; }
            set
            {
                _hasResults = value;
                OnPropertyChanged(nameof(HasResults));
            }
        }

        /// <summary>
        /// The saved search ID from the constructor. DoRestrictedJobs uses it to re-run the search
        /// for the next page.
        /// </summary>
        public string SSid { get; set; }

        /// <summary>
        /// In-memory copy of the "SavedJobs" cache entry. GetSavedJobs replaces it and
        /// OnJobSave/OnJobUnsave write it back. The listing code dereferences it when marking
        /// IsSaved.
        /// </summary>
        public List<SavedJobModel> AllSavedJobs { get; set; }

        public AsyncCommand LoadItemsCommand { get; }

        public AsyncCommand<JobItem> JobTapped { get; }

        public AsyncCommand<JobItem> SaveJob { get; }
        
        public AsyncCommand<JobItem> UnsaveJob { get; }
        
        /// <summary>
        /// Last page from the job search service. Its Query.PageNumber is raised before the next
        /// request, and the reply replaces this value.
        /// </summary>
        public com.lanvoto.jobSearchService.JobSearchResult SearchResult
        {
            get;
            set;
        }

        /// <summary>
        /// Last page from running the saved search. Its Config.PageNumber is raised by
        /// ExecuteLoadItemsCommand and then read by GetRunSavedSearch as the page to request.
        /// </summary>
        public com.lanvoto.SavedSearchService.JobSearchResult SavedSearchResult
        {
            get;
            set;
        }

        public com.lanvoto.SavedSearchService.SavedSearchItem SavedSearch
        {
            get;
            set;
        }

        /// <summary>
        /// The init task is started before the commands are assigned, so work on the background
        /// task runs alongside the rest of construction. isRestricted is passed to PerformInitTasks
        /// as restrict.
        /// </summary>
        public SavedSearchesJobListViewModel(string savedSearchID, bool isRestricted)
        {
            SSid = savedSearchID;
            var task = new Task(() =>
            {
                PerformInitTasks(savedSearchID, isRestricted);
            });
            task.Start();

            LoadItemsCommand = new AsyncCommand(ExecuteLoadItemsCommand);
            
            SaveJob = new AsyncCommand<JobItem>(OnJobSave);
            
            UnsaveJob = new AsyncCommand<JobItem>(OnJobUnsave);
            
            JobTapped = new AsyncCommand<JobItem>(OnJobSelected);
        }

        /// <summary>
        /// Loads the next page when the list asks for more. For example, with PageCount 4 and
        /// PageNumber 2, the page number becomes 3 and a load is queued; with PageCount 4 and
        /// PageNumber 4, nothing happens. SearchResult is checked first, so SavedSearchResult is
        /// used only while SearchResult is null.
        /// </summary>
        private async Task ExecuteLoadItemsCommand()
        {
            if (Searching)
            {
                return;
            }
            if (SearchResult != null)
            {
                if (SearchResult.Config.PageCount > SearchResult.Config.PageNumber)
                {
                    // The page number is raised on the held query before DoJobs sends that same
                    // query, so the request asks for the new page.
                    SearchResult.Query.PageNumber++;
                    Searching = true;
                    // Queued on the main thread, which the bound Items must be changed on; the
                    // request itself runs on a background task.
                    var task = new Task(() =>
                    {
                        DoJobs();
                    });
                    task.Start(TaskScheduler.FromCurrentSynchronizationContext());
                }
            }
            else if(SavedSearchResult != null)
            {
                if (SavedSearchResult.Config.PageCount > SavedSearchResult.Config.PageNumber)
                {
                    // GetRunSavedSearch reads this incremented Config.PageNumber to build the
                    // request URL, so the increment must come before DoRestrictedJobs starts.
                    SavedSearchResult.Config.PageNumber++;
                    Searching = true;
                    var task = new Task(() =>
                    {
                        DoRestrictedJobs();
                    });
                    task.Start(TaskScheduler.FromCurrentSynchronizationContext());
                }
            }
        }

        /// <summary>
        /// Fetches the page named by SearchResult.Query off the main thread, then appends each
        /// non-null job to Items with its Viewed and IsSaved flags. Any exception is swallowed, and
        /// Searching is cleared afterwards in every case, so a failed load does not block later
        /// ones.
        /// </summary>
        private async Task DoJobs()
        {
            try
            {
                SearchResult = await Task.Run(() => GetJobsJobSearch(SearchResult.Query));

                if (SearchResult == null)
                {
                    Popup.StartPopup("Failed to get Search results");
                    await Application.Current.MainPage.Navigation.PopAsync();
                }

                // Starts empty, so jobs are not marked viewed when the Barrel has no "ViewedJobs"
                // entry.
                List<Tuple<string, DateTime>> viewedJobs = new List<Tuple<string, DateTime>>();

                if (Barrel.Current.Exists("ViewedJobs"))
                {
                    string temp = Barrel.Current.Get<string>("ViewedJobs");
                    using (MemoryStream ms = new MemoryStream(new UTF8Encoding().GetBytes(temp)))
                    {
                        viewedJobs =
                          (List<Tuple<string, DateTime>>)
                          new DataContractSerializer(typeof(List<Tuple<string, DateTime>>)).ReadObject(ms);
                    }
                }
                foreach (var j in SearchResult.Jobs)
                {
                    if (j != null)
                    {
                        JobItem job = new JobItem(j);
                        if (viewedJobs != null)
                        {
                            job.Viewed = viewedJobs.FirstOrDefault(x => x.Item1 == job.Id) != null;
                        }
                        if (AllSavedJobs != null)
                        {
                            job.IsSaved = AllSavedJobs.FirstOrDefault(x => x.Id == job.Id) != null;
                        }
                        Items.Add(job);
                    }
                }
                    
                // Marks the final item when the last page is reached. For example, with PageCount
                // 3, the load for page 3 leaves 3 == 3 and sets LastJob on the item just appended.
                if (SearchResult.Query.PageNumber == SearchResult.Config.PageCount)
                {
                    Items[Items.Count - 1].LastJob = true;
                }
            }
            catch (Exception e)
            {

            }
            Searching = false;
        }

        /// <summary>
        /// Same flow as DoJobs, but it re-runs the saved search by SSid at the page held in
        /// SavedSearchResult.Config. The reply replaces SavedSearchResult, so its Config then
        /// drives the next page check.
        /// </summary>
        private async Task DoRestrictedJobs()
        {
            try
            {
                SavedSearchResult = await Task.Run(() => GetRunSavedSearch(SSid));

                if (SavedSearchResult == null)
                {
                    Popup.StartPopup("Failed to get Search results");
                    await Application.Current.MainPage.Navigation.PopAsync();
                }

                List<Tuple<string, DateTime>> viewedJobs = new List<Tuple<string, DateTime>>();

                if (Barrel.Current.Exists("ViewedJobs"))
                {
                    string temp = Barrel.Current.Get<string>("ViewedJobs");
                    using (MemoryStream ms = new MemoryStream(new UTF8Encoding().GetBytes(temp)))
                    {
                        viewedJobs =
                          (List<Tuple<string, DateTime>>)
                          new DataContractSerializer(typeof(List<Tuple<string, DateTime>>)).ReadObject(ms);
                    }
                }
                foreach (var j in SavedSearchResult.Jobs)
                {
                    if (j != null)
                    {
                        JobItem job = new JobItem(j);
                        job.Viewed = viewedJobs.FirstOrDefault(x => x.Item1 == job.Id) != null;
                        job.IsSaved = AllSavedJobs.FirstOrDefault(x => x.Id == job.Id) != null;
                        Items.Add(job);
                    }
                }

                // Compares the page number returned by the service, not the one requested, against
                // PageCount.
                if (SavedSearchResult.Config.PageNumber == SavedSearchResult.Config.PageCount)
                {
                    Items[Items.Count - 1].LastJob = true;
                }
            }
            catch (Exception e)
            { 

            }
            Searching = false;
        }

        /// <summary>
        /// Runs on the background task started by the constructor. If the saved search cannot be
        /// loaded, or any step throws, the page is popped on the main thread and a "BadssID"
        /// message is sent with "bad" as its argument.
        /// </summary>
        private async Task PerformInitTasks(string ssID, bool restrict)
        {
            try
            {
                IsBusy = true;

                SavedSearch = GetFullSavedSearch(ssID);
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (SavedSearch == null)
                    {
                        Task.Delay(1000);
                        Application.Current.MainPage.Navigation.PopAsync();
                        MessagingCenter.Send<object, string>(this, "BadssID", "bad");
                    }
                });
                // Stops here when the lookup failed. The main-thread callback above handles
                // navigation for that case.
                if (SavedSearch == null)
                    return;

                Title = SavedSearch.SearchName;
                // Must come before RunSavedSearch is queued, because RunSavedSearch reads
                // AllSavedJobs for every job it lists.
                GetSavedJobs();
                
                IsBusy = false;
                // The first page is shown on the main thread, which the bound Items must be
                // changed on; its request runs on a background task.
                Device.BeginInvokeOnMainThread(() => RunSavedSearch(SavedSearch.SearchID));
            }
            catch (Exception)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Task.Delay(1000);
                    Application.Current.MainPage.Navigation.PopAsync();
                    MessagingCenter.Send<object, string>(this, "BadssID", "bad");
                });
                Console.WriteLine(string.Empty);
            }
        }

        /// <summary>
        /// Called when the page shows again, typically after returning from a job detail page
        /// opened by OnJobSelected. It refreshes the tapped job's flags, clears saved flags if the
        /// saved jobs cache entry is gone, and applies a pending applied marker.
        /// </summary>
        public void OnAppearing()
        {
            if (SelectedItem != null)
            {
                // Reloads saved jobs, since the detail page may have saved or unsaved the job.
                GetSavedJobs();
                JobItem item = Items.FirstOrDefault(x => x.Id == SelectedItem.Id);
                item.Viewed = true;
                item.IsSaved = AllSavedJobs.Where(x => x.Id == SelectedItem.Id).FirstOrDefault() == null ? false : true;
            }
            // When the "SavedJobs" entry no longer exists but saved jobs are still held in memory,
            // GetSavedJobs resets AllSavedJobs to empty, and every listed job has IsSaved cleared
            // in a new collection.
            if (!Barrel.Current.Exists("SavedJobs"))
            {
                if (Items != null && Items.Count > 0)
                {
                    if (AllSavedJobs != null && AllSavedJobs.Count > 0)
                    {
                        GetSavedJobs();

                        Items = new ObservableCollection<JobItem>(Items.Select(c =>
                        {
                            c.IsSaved = false;
                            return c;
                        }).ToList());
                    }
                }
            }
            // The ID is read and then removed, so an applied marker is applied at most once.
            // SingleOrDefault expects at most one listed job with that ID.
            var applyId = Barrel.Current.Get<string>("AppliedJobId");
            Barrel.Current.Empty("AppliedJobId");
            if (!string.IsNullOrEmpty(applyId))
            {
                var job = Items.Where(x => x.Id == applyId).SingleOrDefault();
                if (job != null)
                {
                    job.AlreadyApplied = true;
                }
            }
            base.OnAppearing();
        }

        public void OnDisappearing()
        {
        }

        /// <summary>
        /// Set by OnJobSelected. OnAppearing uses it to find the job whose flags to refresh.
        /// </summary>
        public JobItem SelectedItem { get; set; }

        /// <summary>
        /// Lists the first page of the saved search. It replaces Items, fetches off the main
        /// thread, marks viewed and saved flags, and sets the subtitle. If the fetch returns null,
        /// a popup is shown and the page is popped before any flags are set, so SearchComplete
        /// stays false.
        /// </summary>
        async void RunSavedSearch(string id)
        {
            IsBusy = true;
            Items = new ObservableCollection<JobItem>();
            SavedSearchResult = await Task.Run(() => GetRunSavedSearch(id));

            if (SavedSearchResult == null)
            {
                Popup.StartPopup("Failed to get Search results");
                await Application.Current.MainPage.Navigation.PopAsync();
                return;
            }

            List<Tuple<string, DateTime>> viewedJobs = new List<Tuple<string, DateTime>>();

            if (Barrel.Current.Exists("ViewedJobs"))
            {
                string temp = Barrel.Current.Get<string>("ViewedJobs");
                using (MemoryStream ms = new MemoryStream(new UTF8Encoding().GetBytes(temp)))
                {
                    viewedJobs =
                      (List<Tuple<string, DateTime>>)
                      new DataContractSerializer(typeof(List<Tuple<string, DateTime>>)).ReadObject(ms);
                }
            }
            foreach (var j in SavedSearchResult.Jobs)
            {
                if (j != null)
                {
                    JobItem job = new JobItem(j);

                    job.Viewed = viewedJobs.FirstOrDefault(x => x.Item1 == job.Id) != null;
                    job.IsSaved = AllSavedJobs.FirstOrDefault(x => x.Id == job.Id) != null;

                    Items.Add(job);
                }
                // Inside the loop, so HasResults becomes true as soon as the first job is added.
                if (Items.Count > 0)
                {
                    HasResults = true;
                }
            }
            // The guard keeps Items[Items.Count - 1] from being read on an empty list when the
            // service returns no jobs.
            if (Items.Count > 0)
            {
                if (SavedSearchResult.Config.PageNumber == SavedSearchResult.Config.PageCount)
                {
                    Items[Items.Count - 1].LastJob = true;
                }
            }
            // "{0:n0}" adds group separators. Under an English culture, JobCount 1234 gives "1,234
            // jobs found", and JobCount 1 gives "1 job found".
            Subtitle = string.Format("{0:n0}", SavedSearchResult.Config.JobCount) + (SavedSearchResult.Config.JobCount == 1 ? " job found" : " jobs found");
            IsBusy = false;
            SearchComplete = true;
        }

        /// <summary>
        /// Records the tapped job in the "ViewedJobs" cache and then opens its detail page. The
        /// stored list is pruned on every tap, so it only keeps jobs viewed within the last seven
        /// days.
        /// </summary>
        async Task OnJobSelected(JobItem item)
        {
            if (item == null)
                return;

            SelectedItem = item;
            Tuple<string, DateTime> test = new Tuple<string, DateTime>(item.Id, DateTime.Now);
            
            string viewedString = null;
            List<Tuple<string, DateTime>> viewedJobs = new List<Tuple<string, DateTime>>();

            if (Barrel.Current.Exists("ViewedJobs"))
            {
                string temp = Barrel.Current.Get<string>("ViewedJobs");
                List<Tuple<string, DateTime>> t = new List<Tuple<string, DateTime>>();
                using (MemoryStream ms = new MemoryStream(new UTF8Encoding().GetBytes(temp)))
                {
                    t =
                      (List<Tuple<string, DateTime>>)
                      new DataContractSerializer(typeof(List<Tuple<string, DateTime>>)).ReadObject(ms);
                }

                // Keeps entries younger than seven days. For example, an entry from 8 days ago is
                // dropped and one from 3 days ago is kept.
                viewedJobs = t.Where(x => (DateTime.Now - x.Item2).TotalDays < 7).ToList();

                // A job already in the list keeps its original timestamp, so it still ages out
                // seven days after it was first viewed, even if it is viewed again.
                if (!viewedJobs.Any(x => x.Item1 == test.Item1))
                {
                    viewedJobs.Add(test);
                }

            }
            else
            {
                viewedJobs.Add(test);
            }

            // The list is serialized to XML in memory and read back as a string, because the
            // Barrel entry holds text. The other methods parse that text with the same serializer
            // type.
            using (var ms = new MemoryStream())
            {
                new DataContractSerializer(typeof(List<Tuple<string, DateTime>>)).WriteObject(ms, viewedJobs);
                ms.Seek(0, SeekOrigin.Begin);

                using (var sr = new StreamReader(ms))
                {
                    viewedString = sr.ReadToEnd();
                }
            }

            // Overwrites the whole entry with the pruned and updated list.
            Barrel.Current.Add("ViewedJobs", viewedString, TimeSpan.Zero);

            await Application.Current.MainPage.Navigation.PushAsync(new JobDetailPage(item.Id, false));
        }

        /// <summary>
        /// Adds the job to AllSavedJobs, flags the listed item, and writes the whole list back to
        /// "SavedJobs". It then stores the current time under "SavedJobsChange" to record when
        /// saved jobs last changed.
        /// </summary>
        async Task OnJobSave(JobItem item)
        {
            SavedJobModel job = new SavedJobModel(item);
            AllSavedJobs.Add(job);
            // Assumes the job is present in Items; the result of FirstOrDefault is used without a
            // null check.
            Items.Where(x => x.Id == item.Id).FirstOrDefault().IsSaved = true;

            string savedJobsString = null;
            using (var ms = new MemoryStream())
            {
                new DataContractSerializer(typeof(List<SavedJobModel>)).WriteObject(ms, AllSavedJobs);
                ms.Seek(0, SeekOrigin.Begin);

                using (var sr = new StreamReader(ms))
                {
                    savedJobsString = sr.ReadToEnd();
                }
            }

            Barrel.Current.Add("SavedJobs", savedJobsString, TimeSpan.Zero);
            Popup.StartPopup("Saved");
            Barrel.Current.Add<DateTime>("SavedJobsChange", DateTime.Now, TimeSpan.Zero);
        }

        /// <summary>
        /// Rebuilds AllSavedJobs without any entry whose Id matches, so every duplicate of that job
        /// is removed. The new list is then written back and the change time recorded, as in
        /// OnJobSave.
        /// </summary>
        async Task OnJobUnsave(JobItem item)
        {
            SavedJobModel job = new SavedJobModel(item);
            AllSavedJobs = AllSavedJobs.Where(x => x.Id != item.Id).ToList();
            Items.Where(x => x.Id == item.Id).FirstOrDefault().IsSaved = false;

            string savedJobsString = null;
            using (var ms = new MemoryStream())
            {
                new DataContractSerializer(typeof(List<SavedJobModel>)).WriteObject(ms, AllSavedJobs);
                ms.Seek(0, SeekOrigin.Begin);

                using (var sr = new StreamReader(ms))
                {
                    savedJobsString = sr.ReadToEnd();
                }
            }

            Barrel.Current.Add("SavedJobs", savedJobsString, TimeSpan.Zero);
            Barrel.Current.Add<DateTime>("SavedJobsChange", DateTime.Now, TimeSpan.Zero);
        }

        /// <summary>
        /// AllSavedJobs is reset to an empty list first, so when the cache entry is missing or
        /// cannot be parsed it stays empty rather than null.
        /// </summary>
        void GetSavedJobs()
        {
            AllSavedJobs = new List<SavedJobModel>();
            try
            {
                if (Barrel.Current.Exists("SavedJobs"))
                {
                    string temp = Barrel.Current.Get<string>("SavedJobs");
                    List<SavedJobModel> t = new List<SavedJobModel>();
                    using (MemoryStream ms = new MemoryStream(new UTF8Encoding().GetBytes(temp)))
                    {
                        t =
                          (List<SavedJobModel>)
                          new DataContractSerializer(typeof(List<SavedJobModel>)).ReadObject(ms);
                    }
                    AllSavedJobs = t;
                }
            }
            catch (Exception)
            {
                Console.WriteLine(string.Empty);
            }
        }
        
        /// <summary>
        /// Runs the specified SavedSearch
        /// </summary>
        public com.lanvoto.SavedSearchService.JobSearchResult GetRunSavedSearch(string id)
        {
            string sessionId = Preferences.Get("sessionID", string.Empty);
            string clientId = Preferences.Get("clientID", string.Empty);
            string token = Preferences.Get("authToken", string.Empty);

            string b64nonce = null;


            // The nonce has one random byte per character of the session ID. For example, a
            // 12-character ID gives 12 bytes, which Base64 encodes as 16 characters before
            // upper-casing.
            byte[] nonce = new byte[sessionId.Length];
            RNGCryptoServiceProvider nonceSrc = new RNGCryptoServiceProvider();
            nonceSrc.GetBytes(nonce);
            string hexNonce = Convert.ToBase64String(nonce).ToUpper();

            using (SHA256Managed sha = new SHA256Managed())
            {
                string input = sessionId + hexNonce;
                // The SHA-256 hash is 32 bytes, which is 44 Base64 characters, and the nonce is
                // appended after it. The header then becomes that text, a colon and the token.
                b64nonce = Convert.ToBase64String(sha.ComputeHash(Encoding.Default.GetBytes(input))) + hexNonce;
            }
            string authHeader = string.Format("{0}:{1}", b64nonce, token);

            string jsonString = null;

            // The first run, when SavedSearchResult is still null, requests page 1. Later runs
            // request the page number held in the last result.
            int tempPage = 1;
            if (SavedSearchResult != null)
            {
                tempPage = SavedSearchResult.Config.PageNumber;
            }

            string cb = string.Format("https://www.jobboard.example/services/SavedSearchService.svc/Run?id={0}&num={1}&size=50", id, tempPage);

            int retries = 0;

            while (jsonString == null && retries < 3)
            {
                // A fresh request is built for each try, because an HttpWebRequest cannot be sent
                // twice.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(cb);
                request.ContentType = "text/xml";
                request.ContentLength = 0;
                request.Headers.Add("x-jsclient", clientId);
                request.Headers.Add("x-jsauth", authHeader);
                request.Timeout = 30000;

                jsonString = SendRequest(request);
                retries++;
            }
            com.lanvoto.SavedSearchService.JobSearchResult jobs = null;

            if (!string.IsNullOrEmpty(jsonString))
            {
                using (MemoryStream ms = new MemoryStream(new UTF8Encoding().GetBytes(jsonString)))
                {
                    jobs =
                        (com.lanvoto.SavedSearchService.JobSearchResult)
                        new DataContractSerializer(typeof(com.lanvoto.SavedSearchService.JobSearchResult)).ReadObject(ms);
                }
            }

            return jobs;
        }

        /// <summary>
        /// Runs the given job search query
        /// </summary>
        /// <returns>JobSearchResult</returns>
        public com.lanvoto.jobSearchService.JobSearchResult GetJobsJobSearch(com.lanvoto.jobSearchService.JobSearchQuery search)
        {
            string searchString = null;
            using (var ms = new MemoryStream())
            {
                new DataContractSerializer(typeof(com.lanvoto.jobSearchService.JobSearchQuery)).WriteObject(ms, search);
                ms.Seek(0, SeekOrigin.Begin);

                using (var sr = new StreamReader(ms))
                {
                    searchString = sr.ReadToEnd();
                }
            }
            string jsonString = null;

            int retries = 0;

            while (jsonString == null && retries < 3)
            {
                var cb = "https://www.jobboard.example/services/JobSearchService.svc/Search?src=TestApp";

                var request = (HttpWebRequest)WebRequest.Create(cb);

                request.Method = "POST";
                request.ContentType = "text/xml";
                // The body is written again on each try, because each retry uses a new request
                // object.
                using (var streamWriter = new StreamWriter(request.GetRequestStream()))
                {
                    streamWriter.Write(searchString);
                }

                jsonString = SendRequest(request);
                retries++;
            }
            com.lanvoto.jobSearchService.JobSearchResult jobs = null;

            if (!string.IsNullOrEmpty(jsonString))
            {
                using (MemoryStream ms = new MemoryStream(new UTF8Encoding().GetBytes(jsonString)))
                {
                    jobs =
                        (com.lanvoto.jobSearchService.JobSearchResult)
                        new DataContractSerializer(typeof(com.lanvoto.jobSearchService.JobSearchResult)).ReadObject(ms);
                }
            }

            return jobs;
        }

        /// <summary>
        /// Get the full Saved Search Object
        /// </summary>
        /// <returns>SavedSearchItem</returns>
        public com.lanvoto.SavedSearchService.SavedSearchItem GetFullSavedSearch(string id)
        {
            CheckLoginStatus();
            string sessionId = Preferences.Get("sessionID", string.Empty);
            string clientId = Preferences.Get("clientID", string.Empty);
            string token = Preferences.Get("authToken", string.Empty);

            string b64nonce = null;


            byte[] nonce = new byte[sessionId.Length];
            RNGCryptoServiceProvider nonceSrc = new RNGCryptoServiceProvider();
            nonceSrc.GetBytes(nonce);
            string hexNonce = Convert.ToBase64String(nonce).ToUpper();

            using (SHA256Managed sha = new SHA256Managed())
            {
                string input = sessionId + hexNonce;
                b64nonce = Convert.ToBase64String(sha.ComputeHash(Encoding.Default.GetBytes(input))) + hexNonce;
            }
            string authHeader = string.Format("{0}:{1}", b64nonce, token);

            string jsonString = null;

            string cb = string.Format("https://www.jobboard.example/services/SavedSearchService.svc/Get?id={0}", id);

            com.lanvoto.SavedSearchService.SavedSearchItem item = null;
            try
            {
                int retries = 0;

                while (jsonString == null && retries < 3)
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(cb);

                    if (LoggedIn)
                    {
                        request.Headers.Add("x-jsclient", clientId);
                        request.Headers.Add("x-jsauth", authHeader);
                    }
                    request.Timeout = 30000;
                    jsonString = SendRequest(request);
                    retries++;
                }
                // An empty or missing reply leaves item null.
                if (!string.IsNullOrEmpty(jsonString))
                {
                    using (MemoryStream ss = new MemoryStream(new UTF8Encoding().GetBytes(jsonString)))
                    {
                        item =
                          (com.lanvoto.SavedSearchService.SavedSearchItem)
                          new DataContractSerializer(typeof(com.lanvoto.SavedSearchService.SavedSearchItem)).ReadObject(ss);
                    }
                }
            }
            catch (WebException e)
            {
                Console.WriteLine("");
            }

            return item;
        }
    }
}
