/*
 * Drives a two-tab screen of the user's saved searches. One tab lists every saved search, and the
 * other lists only those with a nonzero EmailFrequency, which are the same object instances
 * filtered from the first list. OnAppearing resets both collections and starts GetSavedSearches,
 * which builds a signed header, fetches the list on a background task, fills SavedSearches newest
 * first and then derives SavedSearchesNotifs through GetNotifList. Commands bound from the view
 * switch tabs, open, edit and sort items, and move between single-select mode, where a tap opens a
 * job list, and multi-select mode, where a tap toggles Selected for bulk delete. Deletions update
 * the collections at once and call RemoveSavedSearch in the background.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using PelsaTix.Models;
using MvvmHelpers;
using MvvmHelpers.Commands;
using Xamarin.Essentials;
using Xamarin.Forms;
using PelsaTix.Views;
using System.Linq;
using PelsaTix.Helpers;
using System.Net;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Services;

namespace PelsaTix.ViewModels
{
    public class SavedSearchesViewModel : ViewModelBase
    {
        private ObservableCollection<SavedSearch> _savedSearches = new ObservableCollection<SavedSearch>();
        public ObservableCollection<SavedSearch> SavedSearches { get { return _savedSearches; } set { _savedSearches = value; OnPropertyChanged(); } }

        /// <summary>
        /// Each GetSavedSearches call increments this counter. A call that finds the counter has
        /// moved on after an await stops without touching the collections, so an older, slower load
        /// cannot add its items after a newer one has cleared them.
        /// </summary>
        private int _loadVersion;

        /// <summary>
        /// Holds the same SavedSearch instances as SavedSearches, filtered to EmailFrequency != 0,
        /// so a change to an item's Selected flag shows in both tabs.
        /// </summary>
        private ObservableCollection<SavedSearch> _savedSearchesNotifs = new ObservableCollection<SavedSearch>();
        public ObservableCollection<SavedSearch> SavedSearchesNotifs { get { return _savedSearchesNotifs; } set { _savedSearchesNotifs = value; OnPropertyChanged(); } }

        public AsyncCommand LoadItemsCommand { get; }
        public AsyncCommand<SavedSearch> SavedSearchTapped { get; }
        public AsyncCommand<SavedSearch> SavedSearchDelete { get; }
        public AsyncCommand<SavedSearch> SavedSearchEdit { get; }
        public AsyncCommand TrashCommand { get; }
        public AsyncCommand TrashCancelCommand { get; }
        public AsyncCommand AddCommand { get; }
        public AsyncCommand<SavedSearch> SavedSearchSelectCommand { get; }
        public AsyncCommand DeleteManyCommand { get; }
        public AsyncCommand TabCommand { get; }
        public AsyncCommand TabNotifCommand { get; }
        public AsyncCommand OpenSortCommand { get; }

        /// <summary>
        /// TrashSelected and TrashCancelSelected keep this and MultiSelect opposite, and
        /// GetNotifList sets it true after a successful load.
        /// </summary>
        private bool _singleSelect;
        public bool SingleSelect { get { return _singleSelect; } set { _singleSelect = value; OnPropertyChanged(); } }

        private bool _multiSelect;
        public bool MultiSelect { get { return _multiSelect; } set { _multiSelect = value; OnPropertyChanged(); } }

        /// <summary>
        /// True shows the all-searches tab and false the alerts tab. TrashSelected,
        /// SavedSearchSelect's callers and DeleteMany act on whichever collection this picks.
        /// </summary>
        private bool _showNormal;
        public bool ShowNormal { get { return _showNormal; } set { _showNormal = value; OnPropertyChanged(); } }

        private SortListViewModel.EnumOrder _order { get; set; }
        public SortListViewModel.EnumOrder Order { get { return _order; } set { _order = value; OnPropertyChanged(); } }
        private SortListViewModel.EnumSortType _type { get; set; }
        public SortListViewModel.EnumSortType Type { get { return _type; } set { _type = value; OnPropertyChanged(); } }

        /// <summary>
        /// GetSavedSearches sets this true when at least one item loads, and the delete paths set
        /// it false when SavedSearches becomes empty, so true means the list has items.
        /// </summary>
        private bool _emptyList;
        public bool EmptyList { get { return _emptyList; } set { _emptyList = value; OnPropertyChanged(); } }

        /// <summary>
        /// Follows the same rule as EmptyList, applied to SavedSearchesNotifs.
        /// </summary>
        private bool _emptyNotifList;
        public bool EmptyNotifList { get { return _emptyNotifList; } set { _emptyNotifList = value; OnPropertyChanged(); } }

        public SavedSearchesViewModel(bool showNormal)
        {
            // showNormal selects which tab is shown first.
            ShowNormal = showNormal;
            Title = "Saved Searches & Job Alerts";
            SavedSearchTapped = new AsyncCommand<SavedSearch>(OnSavedSearchSelected);
            SavedSearchDelete = new AsyncCommand<SavedSearch>(DeleteSavedSearch);
            SavedSearchEdit = new AsyncCommand<SavedSearch>(EditSavedSearch);
            TrashCommand = new AsyncCommand(TrashSelected);
            TrashCancelCommand = new AsyncCommand(TrashCancelSelected);
            AddCommand = new AsyncCommand(AddSelected);
            SavedSearchSelectCommand = new AsyncCommand<SavedSearch>(SavedSearchSelect);
            DeleteManyCommand = new AsyncCommand(DeleteMany);
            TabCommand = new AsyncCommand(TabClickedNormal);
            TabNotifCommand = new AsyncCommand(TabClickedNotif);
            OpenSortCommand = new AsyncCommand(SortBy);
        }

        async Task ExecuteLoadItemsCommand()
        {
            
        }

        public void OnAppearing()
        {
            // Fresh collection instances are assigned through the setters so bindings learn of the
            // replacement. GetSavedSearches is async void, so this method returns before the load
            // finishes, and IsBusy stays true until the load clears it.
            SavedSearches = new ObservableCollection<SavedSearch>();
            SavedSearchesNotifs = new ObservableCollection<SavedSearch>();
            IsBusy = true;
            GetSavedSearches();
            base.OnAppearing();
        }

        public void OnDisappearing()
        {
            
        }

        async Task OnSavedSearchSelected(SavedSearch item)
        {
            if (item == null)
                return;

            await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new SavedSearchJobListPage(item.Id, item.HasFeatures));
        }

        async Task DeleteSavedSearch(SavedSearch item)
        {
            if (item == null)
                return;

            // The list changes before the server call so the row disappears at once. The item is
            // taken out of SavedSearchesNotifs only when EmailFrequency is nonzero, because only
            // those items were put there.
            if (!IsNotConnected)
            {
                SavedSearches.Remove(item);
                if(item.EmailFrequency != 0)
                    SavedSearchesNotifs.Remove(item);
                if (SavedSearches.Count == 0)
                    EmptyList = false;
                if (SavedSearchesNotifs.Count == 0)
                    EmptyNotifList = false;
                // RemoveSavedSearch makes blocking web requests with up to three attempts, so it
                // runs on a pool thread. Any exception other than WebException that it throws
                // surfaces at this await.
                await Task.Run(() => RemoveSavedSearch(item.Id));
            }
            else
            {
                ShowNoInternetPop();
            }
            
        }

        async Task EditSavedSearch(SavedSearch item)
        {
            if (item == null)
                return;
            // Items with HasFeatures are not edited in the app; a long popup message is shown
            // instead. Editing any other item needs a connection.
            if (!item.HasFeatures)
            {
                if (!IsNotConnected)
                {
                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new EditSavedSearchPage(item.Id));
                }
                else
                {
                    ShowNoInternetPop();
                }
            }
            else
            {
                Popup.StartPopupLong("Search contains features not available on this app, go to website to edit");
            }
        }

        async Task TrashSelected()
        {
            // Multi-select mode is entered only for the visible tab and only when that tab has
            // items. Each item is cleared of Selected, and its own ShowNormal flag, which is
            // distinct from the view model's, is set true.
            if (ShowNormal && SavedSearches.Count > 0)
            {
                SingleSelect = false;
                MultiSelect = true;
                foreach (var i in SavedSearches)
                {
                    i.Selected = false;
                    i.ShowNormal = true;
                }
            }
            else if (!ShowNormal && SavedSearchesNotifs.Count > 0)
            {
                SingleSelect = false;
                MultiSelect = true;
                foreach (var i in SavedSearchesNotifs)
                {
                    i.Selected = false;
                    i.ShowNormal = true;
                }
            }
        }

        async Task TrashCancelSelected()
        {
            // Iterates SavedSearches only. Every item in SavedSearchesNotifs is also in
            // SavedSearches, so this resets alert items too.
            foreach (var i in SavedSearches)
            {
                i.Selected = false;
                i.ShowNormal = false;
            }
            SingleSelect = true;
            MultiSelect = false;
        }

        async Task AddSelected()
        {
            await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new AddSavedSearchPage(new SearchModel()));
        }

        async Task SavedSearchSelect(SavedSearch item)
        {
            if (item == null)
                return;

            // In single-select mode a tap opens the job list for the item, provided there is a
            // connection. In multi-select mode it toggles Selected and sets the item's ShowNormal
            // to the opposite.
            if (SingleSelect)
            {
                if (!IsNotConnected)
                {
                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new SavedSearchJobListPage(item.Id, item.HasFeatures));
                }
                else
                {
                    ShowNoInternetPop();
                }
            }
            else
            {
                // IndexOf on SavedSearches also finds items tapped in the alerts tab, because both
                // collections hold the same instances and sorting rebuilds both from those same
                // instances.
                var index = SavedSearches.IndexOf(item);
                SavedSearches[index].Selected = !SavedSearches[index].Selected;
                SavedSearches[index].ShowNormal = !SavedSearches[index].Selected;
            }
        }

        async Task TabClickedNormal()
        {
            // Only a real tab change does anything. Multi-select mode is left on the switch, so
            // selections made in one tab are not carried into the other.
            if (!ShowNormal)
            {
                ShowNormal = !ShowNormal;
                if (!SingleSelect)
                {
                    await TrashCancelSelected();
                }
            }
        }

        async Task TabClickedNotif()
        {
            if (ShowNormal)
            {
                ShowNormal = !ShowNormal;
                if (!SingleSelect)
                {
                    await TrashCancelSelected();
                }
            }
        }

        async Task SortBy()
        {
            // The current Order and Type are handed to the popup so it opens with them.
            // PopupClosedTask yields the chosen pair, or null when nothing was chosen, which
            // leaves the lists as they are.
            var popup = new SortListPage(SortListViewModel.EnumShowType.All, new Tuple<SortListViewModel.EnumOrder, SortListViewModel.EnumSortType>(Order, Type));

            var animation = new ScaleAnimation()
            {
                PositionIn = MoveAnimationOptions.Top,
                PositionOut = MoveAnimationOptions.Top,
                DurationIn = 400,
                DurationOut = 300
            };
            popup.Animation = animation;

            await PopupNavigation.Instance.PushAsync(popup);

            var item = await popup.PopupClosedTask;

            if (item != null)
            {
                // Both collections are rebuilt in the chosen order and assigned through the
                // setters. For example, Desc with Date puts the most recently created search
                // first, which matches the order GetSavedSearches loads in.
                if (item.Item1 == SortListViewModel.EnumOrder.Asc)
                {
                    if (item.Item2 == SortListViewModel.EnumSortType.Date)
                    {
                        SavedSearches = new ObservableCollection<SavedSearch>(SavedSearches.OrderBy(s => s.CreatedDate));
                        SavedSearchesNotifs = new ObservableCollection<SavedSearch>(SavedSearchesNotifs.OrderBy(s => s.CreatedDate));
                    }
                    else
                    {
                        SavedSearches = new ObservableCollection<SavedSearch>(SavedSearches.OrderBy(s => s.SearchName));
                        SavedSearchesNotifs = new ObservableCollection<SavedSearch>(SavedSearchesNotifs.OrderBy(s => s.SearchName));
                    }
                }
                else
                {
                    if (item.Item2 == SortListViewModel.EnumSortType.Date)
                    {
                        SavedSearches = new ObservableCollection<SavedSearch>(SavedSearches.OrderByDescending(s => s.CreatedDate));
                        SavedSearchesNotifs = new ObservableCollection<SavedSearch>(SavedSearchesNotifs.OrderByDescending(s => s.CreatedDate));
                    }
                    else
                    {
                        SavedSearches = new ObservableCollection<SavedSearch>(SavedSearches.OrderByDescending(s => s.SearchName));
                        SavedSearchesNotifs = new ObservableCollection<SavedSearch>(SavedSearchesNotifs.OrderByDescending(s => s.SearchName));
                    }
                }
                // Stored only after a choice, so the next popup opens with it.
                Order = item.Item1;
                Type = item.Item2;
            }
        }

        async Task DeleteMany()
        {
            if (!IsNotConnected)
            {
                if (ShowNormal)
                {
                    //Remove each one from list
                    for (int i = SavedSearches.Count - 1; i >= 0; i--)
                    {
                        // The loop runs from the last index down so that RemoveAt does not shift
                        // items still waiting to be checked.
                        if (SavedSearches[i].Selected)
                        {
                            // The id is copied first because the lambda runs later on a pool
                            // thread, after RemoveAt has changed what SavedSearches[i] refers to.
                            // The task is discarded, so its outcome is not observed here.
                            var id = SavedSearches[i].Id;
                            _ = Task.Run(() => RemoveSavedSearch(id));
                            SavedSearches.RemoveAt(i);
                        }
                    }
                    // The alerts list is rebuilt from the surviving searches only when the counts
                    // differ. For example, deleting two searches, one of which had alerts, leaves
                    // SavedSearchesNotifs one item larger than the filtered list, so it is cleared
                    // and refilled in SavedSearches order.
                    var notifs = SavedSearches.Where(x => x.EmailFrequency != 0).ToList();
                    if (notifs.Count != SavedSearchesNotifs.Count)
                    {
                        SavedSearchesNotifs.Clear();
                        foreach (var i in notifs)
                        {
                            SavedSearchesNotifs.Add(i);
                        }
                    }
                }
                else
                {
                    // In the alerts tab the selected items come from SavedSearchesNotifs. They are
                    // removed from SavedSearches by reference and deleted on the server. Each
                    // foreach iteration has its own i, so each lambda deletes its own id. Selected
                    // ends true again, so the next loop still finds and removes these items.
                    var notifList = SavedSearchesNotifs.Where(x => x.Selected).ToList();
                    foreach(var i in notifList)
                    {
                        i.Selected = false;
                        SavedSearches.Remove(i);
                        _ = Task.Run(() => RemoveSavedSearch(i.Id));
                        i.Selected = true;
                    }
                    for (int i = SavedSearchesNotifs.Count - 1; i >= 0; i--)
                    {
                        if (SavedSearchesNotifs[i].Selected)
                        {
                            SavedSearchesNotifs.RemoveAt(i);
                        }
                    }
                }
                if (SavedSearches.Count == 0)
                    EmptyList = false;
                if (SavedSearchesNotifs.Count == 0)
                    EmptyNotifList = false;
                // After the short delay, TrashCancelSelected clears Selected on the remaining
                // items and returns to single-select mode.
                await Task.Delay(100);
                await TrashCancelSelected();
            }
            else
            {
                // Offline, nothing is removed. The selection is cleared and the no-connection
                // popup is shown.
                TrashCancelSelected();
                ShowNoInternetPop();
            }
        }

        /// <summary>
        /// Called from OnAppearing; the requests run on a background task and the collections are
        /// filled on the calling thread. As async void, nothing can await it, and the try/catch
        /// here is the only thing that handles its failures.
        /// </summary>
        public async void GetSavedSearches()
        {
            // Taken before any await and compared at each resume point below.
            int version = ++_loadVersion;
            try
            {
                // Clears whatever collections are current, including the fresh ones OnAppearing
                // just assigned.
                SavedSearches.Clear();
                SavedSearchesNotifs.Clear();
                string SHA256Value = null;
                string Session = Preferences.Get("sessionID", string.Empty);
                string ClientId = Preferences.Get("clientID", string.Empty);
                string token = Preferences.Get("authToken", string.Empty);

                // The salt is as many random bytes as the session string has characters,
                // Base64-encoded and upper-cased. A 32-character session gives 32 bytes and a
                // 44-character salt.
                byte[] saltbytes = new byte[Session.Length];
                RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
                rng.GetBytes(saltbytes);
                var salt = Convert.ToBase64String(saltbytes).ToUpper();

                using (SHA256Managed sha256 = new SHA256Managed())
                {
                    // The header's first part is Base64(SHA-256(session + salt)) with the salt
                    // appended after it. The string's bytes come from Encoding.Default, and the
                    // auth token follows after a colon.
                    string valueToEncode = Session + salt;
                    SHA256Value = Convert.ToBase64String(sha256.ComputeHash(System.Text.Encoding.Default.GetBytes(valueToEncode))) + salt;
                }

                //create authorization header
                string APIAuthHeader = string.Format("{0}:{1}", SHA256Value, token);

                //get list of saved searches
                String postJson = null;
                string webUrl = string.Format("https://www.jobboard.example/services/SavedSearchService.svc/List");

                //request loop - sends request and reads response, retries up to 3 times

                postJson = await Task.Run(() =>
                {
                    String json = null;
                    // Makes up to three attempts and stops at the first non-null result from
                    // SendRequest. Each attempt builds a new request because an HttpWebRequest
                    // cannot be sent twice. Each has a 30 second timeout, so a failing fetch can
                    // take about 90 seconds.
                    for (int loop = 0; (json == null) && (loop < 3); loop++)
                    {
                        HttpWebRequest req = (HttpWebRequest)WebRequest.Create(webUrl);
                        req.Headers.Add("x-jsclient", ClientId);
                        req.Headers.Add("x-jsauth", APIAuthHeader);

                        req.Timeout = 30000;

                        json = SendRequest(req);
                    }
                    return json;
                });
                // A newer load started while this one waited. The newer load owns the collections,
                // so this one returns without touching them or IsBusy.
                if (version != _loadVersion)
                    return;

                // A null or empty body skips filling, so neither list gets items and GetNotifList
                // does not run; IsBusy is still cleared below.
                if (!string.IsNullOrEmpty(postJson))
                {
                    com.lanvoto.SavedSearchService.SavedSearchItem[] result;
                    using (MemoryStream stream = new MemoryStream(new UTF8Encoding().GetBytes(postJson)))
                    {
                        // The body is read with DataContractSerializer as an array of service
                        // items.
                        DataContractSerializer ser = new DataContractSerializer(typeof(com.lanvoto.SavedSearchService.SavedSearchItem[]));
                        result = (com.lanvoto.SavedSearchService.SavedSearchItem[])ser.ReadObject(stream);
                        stream.Close();
                    }
                    // Items are added with the newest CreatedDate first, and null entries are
                    // skipped. Order and Type are then set to Desc and Date to describe this order
                    // to the sort popup.
                    foreach (var v in result.ToList().OrderByDescending(x => x.CreatedDate))
                    {
                        if (v != null)
                            SavedSearches.Add(new SavedSearch(v));
                    }
                    if(SavedSearches.Count > 0)
                    {
                        EmptyList = true;
                    }
                    Order = SortListViewModel.EnumOrder.Desc;
                    Type = SortListViewModel.EnumSortType.Date;
                    await Task.Delay(300);
                    // Checked again because a newer load may have started during the delay.
                    if (version != _loadVersion)
                        return;
                    GetNotifList();
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a deserialization error, is only written to the console;
                // IsBusy is still set false afterwards.
                Console.WriteLine(ex);
            }
            IsBusy = false;
        }

        public void GetNotifList()
        {
            try
            {
                // Filters the already loaded SavedSearches instead of fetching again, so it gives
                // a useful result only after GetSavedSearches has filled that list.
                var notifList = SavedSearches.Where(x => x.EmailFrequency != 0).ToList();
                foreach (var i in notifList)
                {
                    SavedSearchesNotifs.Add(i);
                }
                if (SavedSearchesNotifs.Count > 0)
                {
                    EmptyNotifList = true;
                }
            }
            catch (Exception)
            {
                Console.WriteLine("");
            }
            // Ends the busy state and puts the screen into single-select mode.
            IsBusy = false;
            SingleSelect = true;
        }

        /// <summary>
        /// Runs synchronously with blocking requests, so callers invoke it through Task.Run. It
        /// builds a fresh salt and header on each call, the same way GetSavedSearches does.
        /// </summary>
        public void RemoveSavedSearch(string id)
        {
            string SHA256Value = null;
            string Session = Preferences.Get("sessionID", string.Empty);
            string ClientId = Preferences.Get("clientID", string.Empty);
            string token = Preferences.Get("authToken", string.Empty);

            byte[] saltbytes = new byte[Session.Length];
            RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
            rng.GetBytes(saltbytes);
            var salt = Convert.ToBase64String(saltbytes).ToUpper();

            using (SHA256Managed sha256 = new SHA256Managed())
            {
                string valueToEncode = Session + salt;
                SHA256Value = Convert.ToBase64String(sha256.ComputeHash(System.Text.Encoding.Default.GetBytes(valueToEncode))) + salt;
            }

            //create authorization header
            string APIAuthHeader = string.Format("{0}:{1}", SHA256Value, token);

            //remove the saved search
            String getPost = null;
            // The id of the search to remove is placed in the query string.
            string webUrl = string.Format("https://www.jobboard.example/services/SavedSearchService.svc/Remove?id={0}", id);

            //request loop - sends request and reads response, retries up to 3 times
            try
            {
                // Uses the same retry rule as the list fetch: up to three attempts, stopping when
                // SendRequest returns non-null.
                for (int loop = 0; (getPost == null) && (loop < 3); loop++)
                {
                    HttpWebRequest req = (HttpWebRequest)WebRequest.Create(webUrl);
                    req.Headers.Add("x-jsclient", ClientId);
                    req.Headers.Add("x-jsauth", APIAuthHeader);
                    req.Timeout = 30000;

                    getPost = SendRequest(req);
                }

                // The response is read as a DataContract Boolean into a local; the method returns
                // nothing to its caller either way.
                if (!string.IsNullOrEmpty(getPost))
                {
                    bool result;
                    using (MemoryStream stream = new MemoryStream(new UTF8Encoding().GetBytes(getPost)))
                    {
                        DataContractSerializer ser = new DataContractSerializer(typeof(Boolean));
                        result = (bool)ser.ReadObject(stream);
                    }
                }
            }
            catch (WebException)
            {
                // Only WebException is caught here. Other exceptions leave the method and reach
                // whoever awaits the Task.Run around it.
                Console.WriteLine("");
            }

        }
    }
}
