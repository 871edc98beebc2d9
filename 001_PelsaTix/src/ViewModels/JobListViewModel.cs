/*
 * Runs a job search and shows its results page by page. The constructor queues PerformSearch on
 * the UI synchronization context; it builds a JobSearchQuery from the SearchModel, fetches it with
 * GetJobsClient on a background task, and fills Items with JobItem wrappers flagged as saved or
 * viewed from cached lists. Scrolling runs ExecuteLoadItemsCommand, which advances
 * Query.PageNumber and lets DoJobs append the next page. State shared with other pages lives in
 * MonkeyCache Barrel keys such as "SavedJobs", "ViewedJobs", "SearchHistory" and "AppliedJobId",
 * with lists stored as DataContractSerializer XML strings. AllSavedJobs stays null until
 * GetSavedJobs runs, so the initial search must load it before items are built or saves happen.
 */
using PelsaTix.Helpers;
using PelsaTix.Models;
using PelsaTix.Views;
using MonkeyCache.FileStore;
using MvvmHelpers;
using MvvmHelpers.Commands;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Plugin.FirebasePushNotification;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Xamarin.Forms;
using com.lanvoto.jobSearchService;

namespace PelsaTix.ViewModels
{
    public class JobListViewModel : ViewModelBase
    {

        /// <summary>
        /// Set by OnJobSelected; OnAppearing reads it when the page shows again after the detail
        /// page, to mark that job viewed and refresh its saved flag.
        /// </summary>
        public JobItem SelectedItem { get; set; }

        private ObservableCollection<JobItem> _items;
        /// <summary>
        /// PerformSearch and OnAppearing replace the whole collection, so the setter raises the
        /// change for the binding; DoJobs adds to the existing collection instead.
        /// </summary>
        public ObservableCollection<JobItem> Items
        {
            get { return _items; }
            set { _items = value; OnPropertyChanged(nameof(Items)); }
        }

        /// <summary>
        /// Null until GetSavedJobs runs; OnJobSave and OnJobUnsave change it and write the whole
        /// list back to "SavedJobs".
        /// </summary>
        public List<SavedJobModel> AllSavedJobs { get; set; }

        private bool _searchComplete;
        public bool SearchComplete
        {
            get { return _searchComplete; }
            set { _searchComplete = value; OnPropertyChanged(nameof(SearchComplete)); }
        }

        private bool _searching;
        /// <summary>
        /// True while a page fetch or a job tap is in progress; ExecuteLoadItemsCommand returns at
        /// once while it is set, so only one page load runs at a time.
        /// </summary>
        public bool Searching
        {
            get { return _searching; }
            set { _searching = value; OnPropertyChanged(nameof(Searching)); }
        }

        private bool _hasResults;
        public bool HasResults
        {
            get { return _hasResults; }
            set { _hasResults = value; OnPropertyChanged(nameof(HasResults)); }
        }

        public AsyncCommand LoadItemsCommand { get; }

        public AsyncCommand FilterCommand { get; }

        public AsyncCommand<JobItem> JobTapped { get; }

        public AsyncCommand<JobItem> SaveJob { get; }

        public AsyncCommand<JobItem> UnsaveJob { get; }

        /// <summary>
        /// Holds the most recent page's result; its Query object is the one edited and sent again
        /// for the next page.
        /// </summary>
        public JobSearchResult SearchResult { get; set; }

        public SearchModel Model { get; set; }

        /// <summary>
        /// When false, AddSearchToCache still stores "RecentSearch" but leaves "SearchHistory"
        /// alone.
        /// </summary>
        public bool CacheSearch { get; set; }

        /// <summary>
        /// Queues the first search on the main thread, with its request on a background task, and
        /// starts the history write on a background task, so the view model is returned before any
        /// results exist. IsBusy stays true and SearchComplete false until PerformSearch finishes.
        /// </summary>
        public JobListViewModel(SearchModel search, bool cacheSearch)
        {
            CacheSearch = cacheSearch;

            IsBusy = true;

            SearchComplete = false;

            Model = search;

            Items = new ObservableCollection<JobItem>();

            Task perfomSearch = new Task(() =>
            {

                PerformSearch();

            });

            // FromCurrentSynchronizationContext throws InvalidOperationException without a
            // synchronization context, so the constructor must run on the UI thread. Because that
            // thread is busy until the constructor returns, the commands below exist before
            // PerformSearch starts; PerformSearch is async void, so this task ends at its first
            // await.
            perfomSearch.Start(TaskScheduler.FromCurrentSynchronizationContext());

            LoadItemsCommand = new AsyncCommand(ExecuteLoadItemsCommand);

            SaveJob = new AsyncCommand<JobItem>(OnJobSave);

            UnsaveJob = new AsyncCommand<JobItem>(OnJobUnsave);

            JobTapped = new AsyncCommand<JobItem>(OnJobSelected);
            
            FilterCommand = new AsyncCommand(OnFilter);


            // Runs on the default thread-pool scheduler; AddSearchToCache contains no await, so
            // all its work runs on that pool thread and the returned Task is discarded.
            Task task = new Task(() =>
            {

                AddSearchToCache(search);

            });

            task.Start();

        }

        async Task ExecuteLoadItemsCommand()
        {

            if (Searching) return;

            // Loads more only while pages remain; e.g. PageCount 4 and PageNumber 2 raises
            // Query.PageNumber to 3 before the fetch.
            if (SearchResult != null && SearchResult.Config.PageCount > SearchResult.Config.PageNumber)
            {

                SearchResult.Query.PageNumber++;

                Searching = true;


                // Queued on the main thread, which the bound Items must be changed on; the request
                // itself runs on a background task.
                Task doJobs = new Task(() =>
                {

                    // DoJobs returns a Task that this Action discards, so the wrapper task
                    // finishes at DoJobs' first await, not when the page is added.
                    DoJobs();

                });


                doJobs.Start(TaskScheduler.FromCurrentSynchronizationContext());


            }

        }

        private async Task DoJobs()
        {
            try
            {


                // GetJobsClient blocks for up to three HTTP attempts, so it runs on the pool; the
                // code after the await resumes on the UI context, where Items may be changed.
                var pageResult = await Task.Run(() => GetJobsClient(SearchResult.Query));

                // A failed fetch (no Config) keeps the last page's result and steps its page
                // number back, so the next scroll asks for the same page again.
                if (pageResult.Config == null)
                {
                    SearchResult.Query.PageNumber--;
                    Searching = false;
                    return;
                }

                // Replaced so the next ExecuteLoadItemsCommand reads this page's Config and Query.
                SearchResult = pageResult;

                List<Tuple<string, DateTime>> viewedJobs = new List<Tuple<string, DateTime>>();

                // The viewed list is read again for every page so that jobs tapped since the last
                // page show as viewed.
                if (Barrel.Current.Exists("ViewedJobs"))
                {

                    string outputString = Barrel.Current.Get<string>("ViewedJobs");

                    using (var stream = new MemoryStream(new UTF8Encoding().GetBytes(outputString)))
                    {
                        var serializer = new DataContractSerializer(typeof(List<Tuple<string, DateTime>>));
                        viewedJobs = (List<Tuple<string, DateTime>>)serializer.ReadObject(stream);

                    }
                }

                foreach (var job in SearchResult.Jobs)
                {
                    if (job != null)
                    {
                        JobItem item = new JobItem(job);

                        // Relies on AllSavedJobs having been loaded by PerformSearch.
                        item.IsSaved = AllSavedJobs.FirstOrDefault(x => x.Id == item.Id) != null;

                        item.Viewed = viewedJobs.FirstOrDefault(x => x.Item1 == item.Id) != null;

                        Items.Add(item);

                    }

                }

                // On the final page the last item is flagged; e.g. PageCount 3 with page 3 just
                // fetched.
                if (SearchResult.Query.PageNumber == SearchResult.Config.PageCount)
                {
                    Items[Items.Count - 1].LastJob = true;
                }


            }
            catch (Exception) { }
            // Reset after the catch as well, so a failed page does not block later scroll loads.
            Searching = false;
        }


        public void OnAppearing()
        {

            // If "SavedJobs" is gone from the cache while this list still holds saved jobs, the
            // list is reloaded (empty) and every IsSaved flag is cleared; a new collection is
            // assigned so the view rebinds.
            if (!Barrel.Current.Exists("SavedJobs") && Items.Count > 0 && AllSavedJobs.Count > 0)
            {
                GetSavedJobs();

                Items = new ObservableCollection<JobItem>(Items.Select(c => { c.IsSaved = false; return c; }).ToList());
            }

            if (SelectedItem != null)
            {
                // Reloads saved jobs so that a save or unsave made while away is reflected in the
                // tapped item.
                GetSavedJobs();

                var selectedJob = Items.FirstOrDefault(x => x.Id == SelectedItem.Id);

                selectedJob.Viewed = true;


                selectedJob.IsSaved = AllSavedJobs.Where(x => x.Id == SelectedItem.Id).FirstOrDefault() != null;
            }

            // The id is read once and then removed from the cache, so an applied flag is applied
            // only on the first appearance after applying.
            string applyId = Barrel.Current.Get<string>(key: "AppliedJobId");

            Barrel.Current.Empty("AppliedJobId");

            if (!string.IsNullOrEmpty(applyId))
            {

                // SingleOrDefault throws InvalidOperationException if two items in Items share
                // this id.
                var job = Items.Where(x => x.Id == applyId).SingleOrDefault();

                if (job != null) job.AlreadyApplied = true;
            }


            base.OnAppearing();
        }

        public void OnDisappearing()
        {
        }

        private async void PerformSearch()
        {

            // Saved jobs are loaded first because the loop below reads AllSavedJobs for every
            // item.
            GetSavedJobs();

            Items = new ObservableCollection<JobItem>();

            // Page 1 of 50 results; industries are joined with "|" (e.g. [3, 7] gives "3|7", none
            // gives ""), and SortOrder is set only when Sortby is "Latest", otherwise left empty.
            JobSearchQuery jsq = new JobSearchQuery()
            {
                KeywordQuery = Model.Keywords,
                Countries = Barrel.Current.Get<string>("countryCode"),
                PageNumber = 1,
                PageSize = 50,
                Days = Model.Posted,
                JobType = Model.JobType,
                MarketList = Model.Industries.Count > 0 ? String.Join("|", Model.Industries.Select(n => n.ToString()).ToArray()) : "",
                RoleQuery = Model.JobTitle,
                LocationQuery = Model.Location,
                Proximity = Model.Proximity,
                SortOrder = Model.Sortby == "Latest" ? "EXPLORER_DATE_DESC" : ""
            };


            // If every attempt fails, GetJobsClient returns a freshly constructed JobSearchResult
            // rather than null.
            SearchResult = await Task.Run(() => GetJobsClient(jsq));

            if (SearchResult.Jobs != null)
            {

                var viewedJobs = new List<Tuple<string, DateTime>>();

                if (Barrel.Current.Exists("ViewedJobs"))
                {

                    string outputString = Barrel.Current.Get<string>("ViewedJobs");

                    using (var stream = new MemoryStream(new UTF8Encoding().GetBytes(outputString)))
                    {
                        var serializer = new DataContractSerializer(typeof(List<Tuple<string, DateTime>>));
                        viewedJobs = (List<Tuple<string, DateTime>>)serializer.ReadObject(stream);

                    }
                }

                foreach (var job in SearchResult.Jobs)
                {
                    if (job != null)
                    {
                        JobItem item = new JobItem(job);

                        item.IsSaved = AllSavedJobs.FirstOrDefault(x => x.Id == item.Id) != null;

                        item.Viewed = viewedJobs.FirstOrDefault(x => x.Item1 == item.Id) != null;

                        Items.Add(item);
                    }

                    // Set once any item has been added; it is never set back to false here.
                    if (Items.Count > 0)
                    {
                        HasResults = true;
                    }
                }

                // A single-page search has PageNumber 1 and PageCount 1, so its last item is
                // flagged at once.
                if (Items.Count > 0 && SearchResult.Query.PageNumber == SearchResult.Config.PageCount)
                {
                    Items[Items.Count - 1].LastJob = true;
                }
            }

            // Formats the count with group separators for the current culture; e.g. 1234 gives
            // "1,234 jobs found", 1 gives "1 job found", and a missing Config gives "0 jobs
            // found".
            Title = string.Format("{0:n0}", SearchResult.Config?.JobCount ?? 0) + (SearchResult.Config?.JobCount == 1 ? " job found" : " jobs found");

            // Reached after a failed search too, so the busy state always ends once PerformSearch
            // completes without throwing.
            IsBusy = false;

            SearchComplete = true;

        }


        /// <summary>
        /// Stores the raw search under "RecentSearch" and, when CacheSearch is set, merges a
        /// display copy into the "SearchHistory" list.
        /// </summary>
        private async Task AddSearchToCache(SearchModel search)
        {

            var newModel = new SearchHistoryModel(search);

            // These placeholders change only the history copy; the SearchModel used for searching
            // keeps its empty values.
            if (string.IsNullOrEmpty(newModel.Keywords))
                newModel.Keywords = "All Jobs";

            if (string.IsNullOrEmpty(newModel.Location))
                newModel.Location = "Anywhere";

            try
            {

                string outputString = "";

                using (var stream = new System.IO.MemoryStream())
                {
                    var serializer = new
                    DataContractSerializer(typeof(SearchModel));
                    // The original search, not the history copy, is serialized for "RecentSearch".
                    serializer.WriteObject(stream, search);
                    stream.Seek(0, System.IO.SeekOrigin.Begin);
                    using (var reader = new System.IO.StreamReader(stream))
                    {
                        outputString = reader.ReadToEnd();
                    }
                }

                Barrel.Current.Add(key: "RecentSearch", data: outputString, expireIn: TimeSpan.Zero);

                if (CacheSearch)
                {
                    var outputList = new List<SearchHistoryModel>();

                    // Get current list
                    if (Barrel.Current.Exists("SearchHistory"))
                    {
                        var currentList = new List<SearchHistoryModel>();

                        string jsonString = Barrel.Current.Get<string>("SearchHistory");

                        if (!string.IsNullOrEmpty(jsonString))
                        {

                            currentList = new List<SearchHistoryModel>();

                            using (var stream = new MemoryStream(new UTF8Encoding().GetBytes(jsonString)))
                            {
                                var serializer = new DataContractSerializer(typeof(List<SearchHistoryModel>));
                                currentList = (List<SearchHistoryModel>)serializer.ReadObject(stream);

                            }

                        }

                        outputList = currentList;

                    }

                    // Add the new model to the list 
                    outputList.Add(newModel);

                    // Sorted newest first, so Distinct, which keeps the first of any entries
                    // SearchHistoryComparer treats as equal, keeps the most recent one.
                    var results = outputList.OrderByDescending(x => x.SearchDate).Distinct(new SearchHistoryComparer());

                    // Recreate the list from the ordered, distinct results
                    outputList = new List<SearchHistoryModel>();

                    // Copied into a concrete List because DataContractSerializer was set up for
                    // List<SearchHistoryModel>, not a lazy query.
                    foreach (var x in results)
                    {
                        outputList.Add(x);
                    }

                    // Convert the list back to a string and add to cache
                    string produceString = null;

                    using (var stream = new System.IO.MemoryStream())
                    {
                        var serializer = new
                        DataContractSerializer(typeof(List<SearchHistoryModel>));
                        serializer.WriteObject(stream, outputList);
                        stream.Seek(0, System.IO.SeekOrigin.Begin);
                        using (var reader = new System.IO.StreamReader(stream))
                        {
                            produceString = reader.ReadToEnd();
                        }
                    }

                    Barrel.Current.Add(key: "SearchHistory", data: produceString, expireIn: TimeSpan.Zero);
                }
            }
            catch (Exception ex)
            {
                // Any failure in serializing or caching is swallowed, leaving both cache entries
                // as they were at the point of the error.
                Console.WriteLine("");
            }
        }

        private async Task OnFilter()
        {

            // Filtering opens only after a search has returned; SearchPage receives the current
            // Model.
            if (SearchResult != null)
            {
                var model = Model;

                await Application.Current.MainPage.Navigation.PushAsync(new SearchPage(model));
            }
        }

        private async Task OnJobSelected(JobItem item)
        {
            SelectedItem = item;

            // Set before the null check so scroll loads pause while the tap is handled; it is
            // cleared on both exit paths.
            Searching = true;

            if (item == null)
            {
                Searching = false;
                return;
            }


            // Pairs the job id with the time it was viewed; DoJobs and PerformSearch match only on
            // the id.
            var test = new Tuple<string, DateTime>(item.Id, DateTime.Now);

            string produceString = null;

            var clearList = new List<Tuple<string, DateTime>>();

            if (Barrel.Current.Exists("ViewedJobs"))
            {


                string jsonString = Barrel.Current.Get<string>("ViewedJobs");

                var currentList = new List<Tuple<string, DateTime>>();

                using (var stream = new MemoryStream(new UTF8Encoding().GetBytes(jsonString)))
                {
                    var serializer = new DataContractSerializer(typeof(List<Tuple<string, DateTime>>));
                    currentList = (List<Tuple<string, DateTime>>)serializer.ReadObject(stream);

                }

                // Entries older than 7 days are dropped, e.g. one viewed 8 days ago goes and one
                // from 6.5 days ago stays. A job already in the list keeps its first timestamp
                // rather than being refreshed.
                clearList = currentList.Where(x => (DateTime.Now - x.Item2).TotalDays < 7).ToList();

                if (clearList.Any(x => x.Item1 == test.Item1) == false)
                {
                    clearList.Add(test);
                }
            }
            else clearList.Add(test);

            using (var stream = new System.IO.MemoryStream())
            {
                var serializer = new
                DataContractSerializer(typeof(List<Tuple<string, DateTime>>));
                serializer.WriteObject(stream, clearList);
                stream.Seek(0, System.IO.SeekOrigin.Begin);
                using (var reader = new System.IO.StreamReader(stream))
                {
                    produceString = reader.ReadToEnd();
                }
            }

            // The whole pruned list replaces the cached one.
            Barrel.Current.Add(key: "ViewedJobs", data: produceString, expireIn: TimeSpan.Zero);

            // When offline, the viewed mark is still stored, but the detail page is not opened.
            if (!IsNotConnected)
                await Application.Current.MainPage.Navigation.PushAsync(new JobDetailPage(item.Id, false));
            else
                ShowNoInternetPop();

            Searching = false;

            return;
        }

        /// <summary>
        /// Starts from an empty list so that a missing key or a read failure leaves AllSavedJobs
        /// empty rather than null.
        /// </summary>
        private void GetSavedJobs()
        {

            AllSavedJobs = new List<SavedJobModel>();

            try
            {
                if (Barrel.Current.Exists("SavedJobs"))
                {

                    string outputString = Barrel.Current.Get<string>("SavedJobs");

                    List<SavedJobModel> resultList = new List<SavedJobModel>();

                    using (var stream = new MemoryStream(new UTF8Encoding().GetBytes(outputString)))
                    {
                        var serializer = new DataContractSerializer(typeof(List<SavedJobModel>));
                        resultList = (List<SavedJobModel>)serializer.ReadObject(stream);

                    }

                    AllSavedJobs = resultList;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("");
            }

        }
        

        /// <summary>
        /// Adds the job, flags its row, writes the whole saved list to "SavedJobs" and records the
        /// change time under "SavedJobsChange".
        /// </summary>
        private async Task OnJobSave(JobItem item)
        {

            SavedJobModel model = new SavedJobModel(item);

            AllSavedJobs.Add(model);

            // FirstOrDefault returns null when no item has this id, in which case setting IsSaved
            // throws.
            Items.Where(x => x.Id == item.Id).FirstOrDefault().IsSaved = true;


            string outputString = null;

            using (var stream = new System.IO.MemoryStream())
            {

                var serializer = new DataContractSerializer(typeof(List<SavedJobModel>));
                serializer.WriteObject(stream, AllSavedJobs);
                stream.Seek(0, System.IO.SeekOrigin.Begin);

                using (var reader = new System.IO.StreamReader(stream))
                {
                    outputString = reader.ReadToEnd();
                }
            }


            Barrel.Current.Add(key: "SavedJobs", data: outputString, expireIn: TimeSpan.Zero);

            Helpers.Popup.StartPopup("Saved");

            Barrel.Current.Add(key: "SavedJobsChange", data: DateTime.Now, expireIn: TimeSpan.Zero);

        }

        private async Task OnJobUnsave(JobItem item)
        {

            SavedJobModel model = new SavedJobModel(item);

            // Removes every saved entry with this id, so duplicates are cleared too.
            AllSavedJobs = AllSavedJobs.Where(x => x.Id != item.Id).ToList();

            Items.Where(x => x.Id == item.Id).FirstOrDefault().IsSaved = false;


            string outputString = null;

            using (var stream = new System.IO.MemoryStream())
            {

                var serializer = new DataContractSerializer(typeof(List<SavedJobModel>));
                serializer.WriteObject(stream, AllSavedJobs);
                stream.Seek(0, System.IO.SeekOrigin.Begin);
                using (var reader = new System.IO.StreamReader(stream))
                {
                    outputString = reader.ReadToEnd();
                }
            }

            Barrel.Current.Add(key: "SavedJobs", data: outputString, expireIn: TimeSpan.Zero);

            // Records the change time under "SavedJobsChange", as OnJobSave does.
            Barrel.Current.Add(key: "SavedJobsChange", data: DateTime.Now, expireIn: TimeSpan.Zero);

        }


        /// <summary>
        /// Runs synchronously: it serializes the query to XML, adds auth headers when logged in,
        /// POSTs up to three times and deserializes the first non-empty reply.
        /// </summary>
        public JobSearchResult GetJobsClient(JobSearchQuery search)
        {

            // Serialize the search object

            string searchString = null;

            using (var stream = new System.IO.MemoryStream())
            {
                var serializer = new
                DataContractSerializer(typeof(JobSearchQuery));
                serializer.WriteObject(stream, search);
                stream.Seek(0, System.IO.SeekOrigin.Begin);
                using (var reader = new System.IO.StreamReader(stream))
                {
                    searchString = reader.ReadToEnd();
                }
            }

            JobSearchResult resultObject = new JobSearchResult();
            string result = null;

            string jsClient = "";
            string jsAuth = "";

            CheckLoginStatus();

            if (LoggedIn)
            {

                string hashedToken = null;

                string sessionID = Xamarin.Essentials.Preferences.Get("sessionID", string.Empty);
                jsClient = Xamarin.Essentials.Preferences.Get("clientID", string.Empty);
                string authToken = Xamarin.Essentials.Preferences.Get("authToken", string.Empty);

                // The salt is random, one byte per character of the session ID, base64-encoded and
                // upper-cased; e.g. a 24-character session ID gives 24 bytes and a 32-character
                // salt.
                var saltBytes = new byte[sessionID.Length];
                var rng = new System.Security.Cryptography.RNGCryptoServiceProvider();
                rng.GetBytes(saltBytes);
                string salt = Convert.ToBase64String(saltBytes);
                salt = salt.ToUpper();

                using (SHA256Managed sha = new SHA256Managed())
                {
                    string saltAndSessionID = sessionID + salt;
                    // Hashes sessionID plus salt with SHA-256 and appends the salt to the base64
                    // hash, so the header carries hash, salt and then ":" and the auth token.
                    hashedToken = Convert.ToBase64String(sha.ComputeHash(System.Text.Encoding.Default.GetBytes(saltAndSessionID)));
                    hashedToken = hashedToken + salt;
                }


                jsAuth = $"{hashedToken}:{authToken}";
            }

            int attempt = 0;

            // At most three attempts; the loop ends as soon as SendRequest returns a non-null
            // string.
            while (result == null && attempt < 3)
            {

                // A new request is built for each attempt because an HttpWebRequest's request
                // stream can be written only once.
                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create("https://www.recruit-portal.example/services/JobSearchService.svc/Search?src=TestApp");

                request.Method = "POST";
                request.ContentType = "text/xml";

                if (LoggedIn)
                {
                    request.Headers.Add("x-jsclient", jsClient);
                    request.Headers.Add("x-jsauth", jsAuth);
                }

                // Opening the request stream connects, so a network failure throws here and
                // counts as a failed attempt.
                try
                {
                    using (var streamWriter = new StreamWriter(request.GetRequestStream()))
                    {
                        streamWriter.Write(searchString);

                    }

                    result = SendRequest(request);
                }
                catch (WebException) { }

                attempt++;
            }

            // A null or empty reply shows a popup and returns the default result, whose missing
            // Config DoJobs treats as a failed page.
            if (!string.IsNullOrEmpty(result))
            {
                // Convert string result to JobSearchResult object

                using (var stream = new MemoryStream(new UTF8Encoding().GetBytes(result)))
                {
                    var serializer = new DataContractSerializer(typeof(JobSearchResult));
                    resultObject = (JobSearchResult)serializer.ReadObject(stream);
                }
            }
            else
                Popup.StartPopup("Failed to retrieve search");

            return resultObject;

        }
    }
}
