/*
 * Drives a job-search home screen. Bound properties hold the filters (keywords, location, job
 * title, proximity, job type, industries, posted, sort) and the text shown for each, and commands
 * push the job list, history, menu and popup pages. The constructor builds the selectable lists
 * from cached config data. OnAppearing then decides whether SetSearch reapplies the stored recent
 * search, and in every case it reloads recent history through GetRecentSearches. Tapping a filter
 * chip opens one popup holding all five lists, and SortOptions writes the choices back. State is
 * shared through MonkeyCache Barrel keys, and Clear is the only method that fills SearchOptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.ComponentModel;

using Xamarin.Forms;
using Xamarin.Essentials;
using MvvmHelpers.Commands;
using MonkeyCache.FileStore;

using PelsaTix.Views;
using PelsaTix.Models;
using PelsaTix.Helpers;
using PelsaTix.Views.MainMenu;
using System.Runtime.CompilerServices;


namespace PelsaTix.ViewModels
{
    /// <summary>
    /// Besides its own members, this relies on ViewModelBase members such as IsBusy,
    /// IsNotConnected, GetLocation, Popup, ShowNoInternetPop and OnAppearing. Barrel keys read or
    /// written here are HasSearchedRecent, RecentSearch, SearchHistory, DataList, countryCode and
    /// countryName.
    /// </summary>
    public class HomeViewModel : ViewModelBase
    {
        /// <summary>
        /// Once GetRecentSearches has run, this holds only the newest one or two history entries.
        /// The full list stays serialized in the Barrel under SearchHistory. The setter notifies
        /// because GetRecentSearches assigns a new collection instead of editing the bound one.
        /// </summary>
        private ObservableCollection<SearchHistoryModel> _searchHistory = new ObservableCollection<SearchHistoryModel>();
        public ObservableCollection<SearchHistoryModel> SearchHistory { get {
                return _searchHistory;
            } set
            {
                _searchHistory = value;
                OnPropertyChanged(nameof(SearchHistory));
            }
        }
        /// <summary>
        /// These are the five filter chips. Each chip's Id is an EnumListType name. SortOptions and
        /// SetSearch match on that Id to update the chip's Text, and SearchOptionClick passes it to
        /// PopupOptions as the section to open.
        /// </summary>
        private ObservableCollection<SelectableItem> _searchOptions = new ObservableCollection<SelectableItem>();
        public ObservableCollection<SelectableItem> SearchOptions
        {
            get
            {
                return _searchOptions;
            }
            set
            {
                _searchOptions = value;
                OnPropertyChanged(nameof(SearchOptions));
            }
        }

        /// <summary>
        /// Visibility of the recent-history section. It is kept false while OpenSearch is true, in
        /// both GetRecentSearches and OpenSearchClick.
        /// </summary>
        private bool _hasHistory;
        public bool HasHistory { get {
                return _hasHistory;
            } set { _hasHistory = value;
                OnPropertyChanged(nameof(HasHistory));
            }
        }
        /// <summary>
        /// Whether the expanded filter panel is open. OpenSearchClick toggles it, GetLists forces
        /// it false when there is no config data, and SetSearch forces it true when a restored
        /// search has advanced filters and ShowExpand is false.
        /// </summary>
        private bool _openSearch;
        public bool OpenSearch { get {
                return _openSearch; 
            } 
            set {
                _openSearch = value;
                OnPropertyChanged(nameof(OpenSearch));
            } 
        }
        /// <summary>
        /// Set true in the constructor before GetLists runs, so GetLists can turn it off when no
        /// config data is available. It is never set true again afterwards.
        /// </summary>
        private bool _showExpand;
        public bool ShowExpand
        {
            get
            {
                return _showExpand;
            }
            set
            {
                _showExpand = value;
                OnPropertyChanged(nameof(ShowExpand));
            }
        }
        private bool _showUk;
        public bool ShowUk
        {
            get
            {
                return _showUk;
            }
            set
            {
                _showUk = value;
                OnPropertyChanged(nameof(ShowUk));
            }
        }
        /// <summary>
        /// True on tall displays. Besides the layout, it decides how many history entries
        /// GetRecentSearches keeps: two when true, one when false.
        /// </summary>
        private bool _showGrid;
        public bool ShowGrid
        {
            get
            {
                return _showGrid;
            }
            set
            {
                _showGrid = value;
                OnPropertyChanged(nameof(ShowGrid));
            }
        }
        /// <summary>
        /// The keyword, job title and location box flags are set true by SetSearch when the
        /// restored value is non-empty. The location flag is also set by GetUserLocation, and Clear
        /// resets all three to false.
        /// </summary>
        private bool _showKwdTxtbox;
        public bool ShowKwdTxtbox
        {
            get
            {
                return _showKwdTxtbox;
            }
            set
            {
                _showKwdTxtbox = value;
                OnPropertyChanged(nameof(ShowKwdTxtbox));
            }
        }
        private bool _showJTitleTxtbox;
        public bool ShowJTitleTxtbox
        {
            get
            {
                return _showJTitleTxtbox;
            }
            set
            {
                _showJTitleTxtbox = value;
                OnPropertyChanged(nameof(ShowJTitleTxtbox));
            }
        }
        private bool _showLocTxtbox;
        public bool ShowLocTxtbox
        {
            get
            {
                return _showLocTxtbox;
            }
            set
            {
                _showLocTxtbox = value;
                OnPropertyChanged(nameof(ShowLocTxtbox));
            }
        }

        /// <summary>
        /// These are the raw filter values that Search passes to SearchModel. A null JobType means
        /// all job types, and an empty Industries list means all industries. Proximity is the
        /// numeric Id of the chosen ProxList entry, and it is 0 until Clear or SetSearch sets it.
        /// </summary>
        public string JobType { get; set; }
        public List<string> Industries { get; set; }
        public int Proximity { get; set; }

        public bool isCountrySelecting { get; set; }

        public AsyncCommand<SearchHistoryModel> ItemTapped { get; }
        public AsyncCommand SearchCommand { get; }
        public AsyncCommand ViewAllHistoryCommand { get; }
        public AsyncCommand GetLocationCommand { get; }
        public AsyncCommand ChangeToUSA { get; }
        public AsyncCommand ChangeToGBR { get; }
        public AsyncCommand SettingsCommand { get; }
        public AsyncCommand MainMenuCommand { get; }
        public AsyncCommand CountryCommand { get; }
        public AsyncCommand JobTypeCommand { get; }
        public AsyncCommand IndustryCommand { get; }
        public AsyncCommand ProximityCommand { get; }
        public AsyncCommand PostedCommand { get; }
        public AsyncCommand SortbyCommand { get; }

        public AsyncCommand OpenSearchCommand { get; }
        public AsyncCommand PrevProxCommand { get; }
        public AsyncCommand NextProxCommand { get; }

        public AsyncCommand<SelectableItem> SearchOptionTapped { get; }

        public AsyncCommand ClearSearchCommand { get; }
        public AsyncCommand ChangeCountryCommand { get; }
        /// <summary>
        /// IndustryList is built sorted by Text in GetLists and replaced by SortOptions with the
        /// items the popup returns. Its Selected flags are the industry selection that SetSearch
        /// marks and Clear resets.
        /// </summary>
        public ObservableCollection<SelectableItem> IndustryList { get; set; }
        public ObservableCollection<SelectableItem> JobTypeItemList { get; set; }
        public List<int> ProximityList { get; set; }
        /// <summary>
        /// ProxList, PostedList and SortList are built once by GetLists. Clear and SetSearch only
        /// change which entry is Selected. ProxList Ids are number strings, PostedList Ids are
        /// FillPosted values, and SortList Ids equal their display text.
        /// </summary>
        public List<SelectableItem> ProxList { get; set; }
        public List<SelectableItem> PostedList { get; set; }
        public List<SelectableItem> SortList { get; set; }

        private string _keywords;
        public string Keywords
        {
            get { return _keywords; }
            set
            {
                _keywords = value;
                OnPropertyChanged(nameof(Keywords));
            }
        }
        private string _location;
        public string Location { 
            get { return _location; }
            set
            {
                _location = value;
                OnPropertyChanged(nameof(Location));
            } 
        }
        private string _jobTitle;
        public string JobTitle { get { return _jobTitle; }
            set
            {
                _jobTitle = value;
                OnPropertyChanged(nameof(JobTitle));
            } 
        }
        /// <summary>
        /// Each of these display strings is copied into the SearchOptions chip whose Id matches its
        /// list type.
        /// </summary>
        private string _proximityTxt;
        public string ProximityTxt { get { return _proximityTxt; }
            set { 
                _proximityTxt = value;
                OnPropertyChanged(nameof(ProximityTxt));
            } 
        }
        private string _jobTypeTxt;
        public string JobTypeTxt { get { return _jobTypeTxt; }
            set
            {
                _jobTypeTxt = value;
                OnPropertyChanged(nameof(JobTypeTxt));
            }
        }
        private string _industryTxt;
        public string IndustryTxt { get { return _industryTxt; }
            set
            {
                _industryTxt = value;
                OnPropertyChanged(nameof(IndustryTxt));
            }
        }
        private string _postedTxt;
        public string PostedTxt { get { return _postedTxt; }
            set
            {
                _postedTxt = value;
                OnPropertyChanged(nameof(PostedTxt));
            }
        }
        /// <summary>
        /// Holds the Id of the chosen PostedList entry. Clear sets it to "7", which is also the
        /// entry SetPostedToSelect preselects.
        /// </summary>
        private string _posted;
        public string Posted { get { return _posted; }
            set
            {
                _posted = value;
                OnPropertyChanged(nameof(Posted));
            }
        }

        /// <summary>
        /// Holds the display text of the chosen sort entry, not a separate key. Clear defaults it
        /// to "Best Match", and SetSearch uses the same value when the stored sort is an empty
        /// string.
        /// </summary>
        private string _sortBy;
        public string SortBy { get { return _sortBy; }
            set
            {
                _sortBy = value;
                OnPropertyChanged(nameof(SortBy));
            }
        }
        private string _sortByTxt;
        public string SortByTxt { get { return _sortByTxt; }
            set
            {
                _sortByTxt = value;
                OnPropertyChanged(nameof(SortByTxt));
            }
        }

        /// <summary>
        /// setCountryTxt normally sets this to "Searching " plus a short or full country name.
        /// CountryClick sets it to the bare name until the next setCountryTxt call.
        /// </summary>
        private string _countryTxt;
        public string CountryTxt
        {
            get { return _countryTxt; }
            set {
                _countryTxt = value;
                OnPropertyChanged(nameof(CountryTxt));
            }
        }

        public com.LanvoTo.MobileAppService.ConfigData DataList { get; set; }


        /// <summary>
        /// Order matters here. The collections must exist before GetLists adds to them, and
        /// ShowExpand must be true before GetLists may clear it. SearchOptions stays empty at this
        /// point; the chips appear only once Clear runs via SetSearch or ClearSearch.
        /// </summary>
        public HomeViewModel()
        {
            Title = "Search";

            ItemTapped = new AsyncCommand<SearchHistoryModel>(OnItemSelected);
            SearchOptionTapped = new AsyncCommand<SelectableItem>(SearchOptionClick);

            SearchCommand = new AsyncCommand(Search);
            ViewAllHistoryCommand = new AsyncCommand(ViewHistory);
            GetLocationCommand = new AsyncCommand(GetUserLocation);
            SettingsCommand = new AsyncCommand(SettingsClick);
            MainMenuCommand = new AsyncCommand(MainMenuClick);
            CountryCommand = new AsyncCommand(CountryClick);
            OpenSearchCommand = new AsyncCommand(OpenSearchClick);
            ClearSearchCommand = new AsyncCommand(ClearSearch);
            ChangeCountryCommand = new AsyncCommand(ChangeCountry);

            IndustryList = new ObservableCollection<SelectableItem>();
            JobTypeItemList = new ObservableCollection<SelectableItem>();
            SearchOptions = new ObservableCollection<SelectableItem>();

            ProxList = new List<SelectableItem>();
            PostedList = new List<SelectableItem>();
            SortList = new List<SelectableItem>();
            Industries = new List<string>();

            ShowExpand = true;
            GetLists();

            // Height divided by density gives device-independent units. For example, 2400 px at
            // density 3 gives 800, which is above 750, so ShowGrid is true and two history entries
            // are shown.
            if ( DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density > 750 )
            {
                ShowGrid = true;
            } else
            {
                ShowGrid = false;
            }

            IsBusy = false;

            GetAppMsg();
        }

        /// <summary>
        /// Unlike the other properties, this one notifies through RaisePropertyChanged and the
        /// PropertyChanged event declared just below, not through OnPropertyChanged. Only handlers
        /// attached to that event see its changes.
        /// </summary>
        private bool _loading;
        public bool loading
        {
            get
            {
                return _loading;
            }
            set
            {
                _loading = value;
                RaisePropertyChanged("loading");
            }
        }

        /// <summary>
        /// Only RaisePropertyChanged raises this event, and only the loading setter calls it.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        public void RaisePropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot leave a null delegate being invoked.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Replaces SearchHistory with the newest entries from the Barrel's SearchHistory string,
        /// which is a DataContractSerializer XML list stored as UTF-8. When the key is absent,
        /// SearchHistory ends up empty and HasHistory keeps its value. Every OnAppearing branch
        /// sets HasHistory to false before queuing this.
        /// </summary>
        private async Task GetRecentSearches()
        {
            try
            {
                // A new collection is assigned rather than cleared, so the property setter raises
                // a change notification for bindings.
                SearchHistory = new ObservableCollection<SearchHistoryModel>();
                List<SearchHistoryModel> SearchedList = new List<SearchHistoryModel>();

                if (MonkeyCache.FileStore.Barrel.Current.Exists("SearchHistory"))
                {
                    var history = MonkeyCache.FileStore.Barrel.Current.Get<string>("SearchHistory");

                    List<SearchHistoryModel> searchHistory;
                    using (MemoryStream SearchedSer = new MemoryStream(new System.Text.UTF8Encoding().GetBytes(history)))
                    {
                        DataContractSerializer deserializer = new DataContractSerializer(typeof(List<SearchHistoryModel>));
                        searchHistory = (List<SearchHistoryModel>)deserializer.ReadObject(SearchedSer);
                    }

                    // Sorts newest first, then keeps only the top one or two. For example, with
                    // five stored searches on a tall screen (ShowGrid true), the two latest
                    // SearchDate entries remain; on a shorter screen only the latest one does.
                    SearchedList = searchHistory.OrderByDescending(x => x.SearchDate).ToList();

                    SearchHistory = new ObservableCollection<SearchHistoryModel>(SearchedList.Take(ShowGrid ? 2 : 1));

                    if (SearchHistory.Count == 0)
                    {
                        HasHistory = false;
                    } else
                    {
                        // History stays hidden while the search panel is open. OpenSearchClick
                        // shows it again when the panel closes and SearchHistory still has items.
                        HasHistory = OpenSearch ? false : true;
                    }
                }
            }
            catch(Exception)
            {
                // Any failure reading or deserializing the cached history only hides the history
                // section.
                HasHistory = false;
            }
            finally
            {
                // The finally block runs on success and on failure, so IsBusy is cleared either
                // way.
                IsBusy = false;
            }
        }

        /// <summary>
        /// There are three cases, chosen by the Barrel flag HasSearchedRecent (set true by
        /// OnItemSelected) and by isSearchEmpty. After a history tap, or while no filter has been
        /// set yet, the stored recent search is reapplied through SetSearch. Otherwise the filters
        /// on screen are kept and only the country text is refreshed. History is reloaded and the
        /// country text rewritten in every case.
        /// </summary>
        public void OnAppearing()
        {
            bool hasSearchedRecent = Barrel.Current.Get<bool>("HasSearchedRecent");

            if ( hasSearchedRecent )
            {
                // The flag is written back as false, so the next appearance takes another branch
                // unless another history item is tapped first.
                Barrel.Current.Add(key: "HasSearchedRecent", data: false, expireIn: TimeSpan.Zero);

                // reset filters
                HasHistory = false;
                // The old entries are emptied now so they don't show while the queued
                // GetRecentSearches call is still pending.
                SearchHistory.Clear();

                // sets search if recent
                SetSearch();

                // sets history if recent
                Device.BeginInvokeOnMainThread(async () => {
                    // The history load is queued on the main thread without being awaited, so
                    // OnAppearing returns without waiting for it.
                    await GetRecentSearches();
                });
            }
            else if ( !hasSearchedRecent && isSearchEmpty() )
            {
                // reset filters
                HasHistory = false;
                // This branch is also taken on first appearance, because the constructor leaves
                // Proximity at 0, Posted and SortBy null and Industries empty. After SetSearch or
                // Clear sets Proximity to 25, Posted and SortBy, isSearchEmpty turns false, so
                // this branch is not taken again.
                SearchHistory.Clear();

                // sets search if recent
                SetSearch();

                // sets history if recent
                Device.BeginInvokeOnMainThread(async () => {
                    await GetRecentSearches();
                });
            } else
            {
                // reset filters
                HasHistory = false;

                // sets country text
                setCountryTxt();

                // The current filters are left untouched here, unlike the other two branches,
                // which rebuild them through SetSearch.
                Device.BeginInvokeOnMainThread(async () => {
                    await GetRecentSearches();
                });
            }

            base.OnAppearing();
        }

        /// <summary>
        /// Returns true only when all eight filter values are unset. Clear sets Proximity 25,
        /// Posted "7" and SortBy "Best Match", so after any Clear this returns false even with
        /// every text field empty.
        /// </summary>
        public bool isSearchEmpty()
        {
            bool result = false;

            if ( string.IsNullOrEmpty(Keywords) && string.IsNullOrEmpty(JobTitle) && string.IsNullOrEmpty(Location) && Proximity == 0 && string.IsNullOrEmpty(JobType) && Industries.Count == 0 && string.IsNullOrEmpty(Posted) && string.IsNullOrEmpty(SortBy) )
             {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Snapshots the current filter values into a SearchModel and opens the job list. It passes
        /// true where OnItemSelected passes false for a history entry.
        /// </summary>
        private async Task Search()
        {
            if ( !IsNotConnected )
            {
                var searchHistory = new SearchModel( Keywords, Location, JobTitle, JobType, Industries, Proximity, Posted, SortBy );

                await Application.Current.MainPage.Navigation.PushAsync(new JobListPage(searchHistory, true));
            } else
            {
                ShowNoInternetPop();
            }   
        }

        /// <summary>
        /// Like Search, SettingsClick, MainMenuClick, GetUserLocation and OnItemSelected, this
        /// checks IsNotConnected first. CountryClick, ChangeCountry and SearchOptionClick open
        /// their pages without that check.
        /// </summary>
        private async Task ViewHistory()
        {
            if (!IsNotConnected)
            {
                await Application.Current.MainPage.Navigation.PushAsync(new SearchHistoryPage());
            }
            else
            {
                ShowNoInternetPop();
            }
        }

        /// <summary>
        /// Toggles the filter panel and keeps history hidden while it is open. For example, with
        /// the panel closed and one history item, a tap opens the panel and hides history; a second
        /// tap closes it and, since SearchHistory.Count is 1, shows history again. There is no
        /// await in the body, so it completes synchronously.
        /// </summary>
        async Task OpenSearchClick()
        {
            OpenSearch = !OpenSearch;

            if ( OpenSearch && HasHistory )
            {
                HasHistory = !HasHistory;
            } else if ( !OpenSearch && SearchHistory.Count > 0 )
            {
                HasHistory = true;
            }
        }

        /// <summary>
        /// GetLocation returns a LocationModel, and an empty ErrorMsg means success. On success,
        /// the location replaces Location and its text box is revealed. Otherwise the message is
        /// shown in a popup and Location keeps its value.
        /// </summary>
        async Task GetUserLocation()
        {
            if (!IsNotConnected)
            {
                LocationModel locationModel = await GetLocation();

                if (String.IsNullOrEmpty(locationModel.ErrorMsg))
                {
                    Location = locationModel.Location;
                    ShowLocTxtbox = true;
                }
                else
                {
                    Popup.StartPopup(locationModel.ErrorMsg);
                }
            }
            else
            {
                ShowNoInternetPop();
            }
        }

        /// <summary>
        /// Settings opens as an Rg.Plugins popup over this page instead of a pushed navigation
        /// page, so this view model stays on the stack beneath it.
        /// </summary>
        async Task SettingsClick()
        {
            if (!IsNotConnected)
            {
                var settingPage = new Views.Setting.SettingPage();
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(settingPage);
            }
            else
            {
                ShowNoInternetPop();
            }
        }

        /// <summary>
        /// isCountrySelecting is set before the connectivity check, so it becomes true even when
        /// the offline path skips navigation.
        /// </summary>
        async Task MainMenuClick()
        {
            isCountrySelecting = true;
            if (!IsNotConnected)
            {
                await Application.Current.MainPage.Navigation.PushAsync(new MainMenuPage());
            }
            else
            {
                ShowNoInternetPop();
            }
        }

        /// <summary>
        /// Awaiting PopupClosedTask means this method finishes only after the popup closes. Only an
        /// Ok result carrying a country changes anything; a cancel or a null result leaves the
        /// stored country and CountryTxt as they were.
        /// </summary>
        async Task CountryClick()
        {
            var popup = new CountrySelectPage();
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popup);

            // Wait for the popup to be closed
            Tuple<CountrySelectViewModel.EnumOutputType, com.LanvoTo.MobileAppService.Country> result = await popup.PopupClosedTask;
            if (result != null)
            {
                if (result.Item1 == CountrySelectViewModel.EnumOutputType.Ok)
                {
                    if (result.Item2 != null)
                    {
                        // setCountryTxt reads countryName from here. Every Barrel write in this
                        // class uses the same TimeSpan.Zero expiry.
                        Barrel.Current.Add(key: "countryCode", data: result.Item2.CountryCode3, expireIn: TimeSpan.Zero);
                        Barrel.Current.Add(key: "countryName", data: result.Item2.CountryName, expireIn: TimeSpan.Zero);

                        Popup.StartPopup("Your search country has been changed to '" + result.Item2.CountryName + "'");

                        // Sets the bare country name here. The next setCountryTxt call, which runs
                        // in every OnAppearing branch, replaces it with the "Searching ..." form.
                        CountryTxt = result.Item2.CountryName;
                    }
                }
            }

        }

        /// <summary>
        /// The tapped chip's Id, an EnumListType name, tells PopupOptions which section to open. A
        /// cancelled popup returns an empty list, so SortOptions then changes nothing.
        /// </summary>
        async Task SearchOptionClick(SelectableItem i)
        {
            var ops = await PopupOptions(i.Id);

            SortOptions(ops);
        }

        /// <summary>
        /// Applies the popup results one list at a time. Single-choice lists use SingleOrDefault,
        /// which throws when more than one item is Selected, and returns null when none is, leaving
        /// that filter unchanged. Each case updates the chip whose Id is the list type's name, and
        /// that chip exists only once Clear has filled SearchOptions.
        /// </summary>
        public void SortOptions( List<SearchListModel> ops)
        {
            foreach (SearchListModel i in ops)
            {
                switch (i.ListType)
                {
                    case MultiItemSelectListViewModel.EnumListType.Prox:

                        if (i.SelectableItems != null && i.SelectableItems.Count > 0)
                        {
                            SelectableItem prox = i.SelectableItems.Where(x => x.Selected == true ).SingleOrDefault();

                            if (prox != null)
                            {
                                // The Id is also the number. Id "1" uses the singular mileProx
                                // format, while an Id such as "10" uses milesProx and sets
                                // Proximity to 10 through int.Parse.
                                if (prox.Id == "1")
                                {
                                    ProximityTxt = string.Format(Resources.TextResourcing.Mobile.mileProx, prox.Id.ToString());
                                }
                                else
                                {
                                    ProximityTxt = string.Format(Resources.TextResourcing.Mobile.milesProx, prox.Id.ToString());
                                }
                                Proximity = int.Parse(prox.Id);

                                SearchOptions.Where(x => x.Id == i.ListType.ToString()).SingleOrDefault().Text = ProximityTxt;
                            }
                        }
                        break;
                    case MultiItemSelectListViewModel.EnumListType.Sort:
                        if (i.SelectableItems != null && i.SelectableItems.Count > 0)
                        {
                            SelectableItem sort = i.SelectableItems.Where(x => x.Selected == true ).SingleOrDefault();
                            if (sort != null)
                            {
                                // SortBy takes the display text, because SortList Ids equal their
                                // Texts and SetSearch and Clear match sort entries by Text.
                                SortBy = sort.Text;
                                SortByTxt = string.Format(Resources.TextResourcing.Mobile.sortByFormat, sort.Text);
                                SearchOptions.Where(x => x.Id == i.ListType.ToString()).SingleOrDefault().Text = SortByTxt;
                            }
                        }
                        break;
                    case MultiItemSelectListViewModel.EnumListType.Posted:
                        if (i.SelectableItems != null && i.SelectableItems.Count > 0)
                        {
                            SelectableItem posted = i.SelectableItems.Where(x => x.Selected == true ).SingleOrDefault();
                            if (posted != null)
                            {
                                // The display text comes from the resource key postedCap_ plus the
                                // chosen Id, so it follows whatever Ids FillPosted produced.
                                PostedTxt = string.Format(Resources.TextResourcing.Mobile.postedFormat, Resources.TextResourcing.Mobile.ResourceManager.GetString("postedCap_" + posted.Id));
                                Posted = posted.Id;
                                SearchOptions.Where(x => x.Id == i.ListType.ToString()).SingleOrDefault().Text = PostedTxt;
                            }
                        }
                        break;
                    case MultiItemSelectListViewModel.EnumListType.JobType:
                        if (i.SelectableItems != null && i.SelectableItems.Count > 0)
                        {
                            SelectableItem type = i.SelectableItems.Where(x => x.Selected == true ).SingleOrDefault();
                            // Id "0" is the synthetic All entry that PopupOptions prepends.
                            // Choosing it, or selecting nothing, clears JobType so the search
                            // covers every job type.
                            if (type != null && type.Id != "0")
                            {
                                JobTypeTxt = Resources.TextResourcing.Mobile.ResourceManager.GetString("jobtype_" + type.Id.ToLower());
                                JobType = type.Id;
                            }
                            else
                            {
                                JobTypeTxt = Resources.TextResourcing.Mobile.allJobTypes;
                                JobType = null;
                            }
                            SearchOptions.Where(x => x.Id == i.ListType.ToString()).SingleOrDefault().Text = JobTypeTxt;
                        }
                        break;
                    case MultiItemSelectListViewModel.EnumListType.Ind:
                        if (i.SelectableItems != null && i.SelectableItems.Count > 0)
                        {
                            // Industries is multi-select, so any number of items, including none,
                            // may come back Selected.
                            var ind = i.SelectableItems.Where(x => x.Selected == true );
                            if (ind != null )
                            {
                                // IndustryList is replaced by the popup's items, which carry the
                                // new Selected flags. SetSearch and Clear later work on this
                                // replacement.
                                IndustryList = new ObservableCollection<SelectableItem>(i.SelectableItems);
                                Industries = ind.Where(x => x.Selected == true).Select(s => s.Id).ToList();
                                // Selecting all industries and selecting none both mean every
                                // industry. For example, with 20 industries, 0 or 20 selected
                                // gives allIndustries, 1 gives oneIndustry, and 3 gives
                                // someIndustries formatted with 3.
                                if ( ind.Count() == IndustryList.Count || ind.Count() == 0 )
                                {
                                    IndustryTxt = Resources.TextResourcing.Mobile.allIndustries;
                                } else if (ind.Count() == 1 )
                                {
                                    IndustryTxt = Resources.TextResourcing.Mobile.oneIndustry;
                                } else
                                {
                                    IndustryTxt = string.Format(Resources.TextResourcing.Mobile.someIndustries, IndustryList.Where(x => x.Selected == true).Count());
                                }
                            } else
                            {
                                IndustryTxt = Resources.TextResourcing.Mobile.allIndustries;
                            }

                            SearchOptions.Where(x => x.Id == i.ListType.ToString()).SingleOrDefault().Text = IndustryTxt;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Builds all five lists on every call, in the order Proximity, Job Type, Industries,
        /// Posted, Sort By. The toSelect value, which is the chip Id, flags the list the popup
        /// opens on. Proximity, Posted and Sort By are SingleRequired, Job Type is Single, and
        /// Industries is Multi.
        /// </summary>
        async Task<List<SearchListModel>> PopupOptions( string toSelect )
        {
            List<SearchListModel> SearchList = new List<SearchListModel>();

            List<SelectableItem > jobt = JobTypeItemList.ToList();
            // A synthetic "All" entry with Id "0" is inserted first. It starts selected only when
            // no real job type is Selected. It is added to a copy, so JobTypeItemList itself never
            // contains it.
            jobt.Insert(0, new SelectableItem("0", "All", JobTypeItemList.Where(x => x.Selected == true).Count() > 0 ? false : true));

            // Each list is handed over as a new List, so adding or removing entries inside the
            // popup does not change ProxList or the other source lists.
            SearchList.Add(new SearchListModel(new List<SelectableItem>(ProxList), "Proximity", MultiItemSelectListViewModel.EnumInputType.SingleRequired, toSelect == "Prox" ? true : false, MultiItemSelectListViewModel.EnumListType.Prox));
            SearchList.Add(new SearchListModel(new List<SelectableItem>(jobt), "Job Type", MultiItemSelectListViewModel.EnumInputType.Single, toSelect == "JobType" ? true : false, MultiItemSelectListViewModel.EnumListType.JobType));
            SearchList.Add(new SearchListModel(new List<SelectableItem>(IndustryList), "Industries", MultiItemSelectListViewModel.EnumInputType.Multi, toSelect == "Ind" ? true : false, MultiItemSelectListViewModel.EnumListType.Ind));
            SearchList.Add(new SearchListModel(new List<SelectableItem>(PostedList), "Posted", MultiItemSelectListViewModel.EnumInputType.SingleRequired, toSelect == "Posted" ? true : false, MultiItemSelectListViewModel.EnumListType.Posted));
            SearchList.Add(new SearchListModel(new List<SelectableItem>(SortList), "Sort By", MultiItemSelectListViewModel.EnumInputType.SingleRequired, toSelect == "Sort" ? true : false, MultiItemSelectListViewModel.EnumListType.Sort));


            var popup = new MultiItemSelectListPage(SearchList);
            var animation = new Rg.Plugins.Popup.Animations.ScaleAnimation
            {
                PositionIn = Rg.Plugins.Popup.Enums.MoveAnimationOptions.Top,
                PositionOut = Rg.Plugins.Popup.Enums.MoveAnimationOptions.Top,
                DurationIn = 400,
                DurationOut = 300
            };
            popup.Animation = animation;
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popup);
            // Wait for the popup to be closed
            List<SearchListModel> returnList = new List<SearchListModel>();
            // Only an Ok result with a non-null list is passed on. Any other way of closing
            // returns the empty returnList, which makes SortOptions a no-op.
            Tuple<MultiItemSelectListViewModel.EnumOutputType, List<SearchListModel>> result = await popup.PopupClosedTask;
            if (result != null)
            {
                 if (result.Item1 == MultiItemSelectListViewModel.EnumOutputType.Ok)
                {
                    if (result.Item2 != null)
                    {
                        returnList = result.Item2;
                    }
                }
            }

            return returnList;
        }

        /// <summary>
        /// Sets HasSearchedRecent before navigating, so when this page appears again OnAppearing
        /// reapplies the stored recent search. The flag is written even when the device is offline
        /// and navigation is skipped.
        /// </summary>
        async Task OnItemSelected(SearchHistoryModel item)
        {
            if (item == null)
                return;

            var searchHistory = new SearchModel(item);

            Barrel.Current.Add(key: "HasSearchedRecent", data: true, expireIn: TimeSpan.Zero);

            if (!IsNotConnected)
            {
                await Application.Current.MainPage.Navigation.PushAsync(new JobListPage(searchHistory, false));
            }
            else
            {
                ShowNoInternetPop();
            }
        }

        // get data lists
        public void GetLists()
        {
            // get data list from memory
            var hasData = Barrel.Current.Get<string>(key: "DataList");

            // Config is deserialized from the Barrel's DataList string. When that string is blank
            // and the device is online, GetSearchParams is called and the key is read again. When
            // offline with nothing cached, config stays null.
            com.LanvoTo.MobileAppService.ConfigData config = null;
            if ( String.IsNullOrWhiteSpace(hasData))
            {
                if ( !IsNotConnected )
                {
                    GetSearchParams();

                    var data = Barrel.Current.Get<string>(key: "DataList");

                    config = DeserializeDataList(data);
                }
            } else
            {
                // if data, use data
                config = DeserializeDataList(hasData);
            }

            // Without config data, IndustryList and JobTypeItemList stay empty, and both the
            // expandable panel and OpenSearch are turned off.
            if ( config != null )
            {
                foreach (var i in config.Industries)
                {
                    IndustryList.Add(new SelectableItem(i));
                }

                // sort in alpha order
                IndustryList = new ObservableCollection<SelectableItem>(IndustryList.OrderBy(i => i.Text).ToList());

                // Job types keep the order of config.JobTypes, whereas industries are re-sorted by
                // Text just above.
                foreach (var i in config.JobTypes)
                {
                    JobTypeItemList.Add(new SelectableItem(i));
                }
            } else
            {
                OpenSearch = false;
                ShowExpand = false;
            }

            // These three lists don't depend on config data, so they are built in both cases. They
            // must exist before Clear or SetSearch set their default selections.
            ProxList = SetProxToSelect();
            PostedList = SetPostedToSelect();
            SortList = SetSortByToSelect();
        }

        // set recently used search if exists
        public void SetSearch()
        {
            // Clear runs first, putting every filter at its default and rebuilding the chips. The
            // stored SearchModel (DataContractSerializer XML under RecentSearch) then overrides
            // those defaults. Without a stored search, only Clear runs. In both cases
            // setCountryTxt runs at the end.
            SearchModel searchRecent = new SearchModel();

            if (Barrel.Current.Exists("RecentSearch"))
            {
                Clear();

                var searchHistory = Barrel.Current.Get<string>("RecentSearch");

                using (MemoryStream SearchedSer = new MemoryStream(new System.Text.UTF8Encoding().GetBytes(searchHistory)))
                {
                    DataContractSerializer deserializer = new DataContractSerializer(typeof(SearchModel));
                    searchRecent = (SearchModel)deserializer.ReadObject(SearchedSer);
                }

                Keywords = searchRecent.Keywords;

                if (!string.IsNullOrEmpty(Keywords))
                {
                    ShowKwdTxtbox = true;
                }

                Location = searchRecent.Location;

                if (!string.IsNullOrEmpty(Location))
                {
                    ShowLocTxtbox = true;
                }

                JobType = searchRecent.JobType;

                // Uses the same rule as the constructor: height over density above 750 selects the
                // grid layout.
                if (DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density > 750)
                {
                    ShowGrid = true;
                }
                else
                {
                    ShowGrid = false;
                }

                JobTitle = searchRecent.JobTitle;

                if (!string.IsNullOrEmpty(JobTitle))
                {
                    ShowJTitleTxtbox = true;
                }

                JobType = searchRecent.JobType;
                Industries = searchRecent.Industries;
                // A stored Proximity of 0 falls back to 25, the same default Clear uses. A stored
                // Sortby of exactly "" falls back to "Best Match".
                Proximity = searchRecent.Proximity != 0 ? searchRecent.Proximity : 25; // if no prox, use 25 default
                SortBy = searchRecent.Sortby != "" ? searchRecent.Sortby : "Best Match";

                // Marks each stored industry Id as Selected in IndustryList, ignoring Ids that
                // aren't in the list. For example, with 20 industries and 3 stored, the count 3 is
                // not 20 and the selected count 3 is not 1, so the text is someIndustries
                // formatted with 3.
                if (Industries.Count > 0)
                {
                    foreach (var i in Industries)
                    {
                        foreach (var j in IndustryList)
                        {
                            if (i == j.Id)
                            {
                                j.Selected = true;
                            }
                        }
                    }

                    if ( Industries.Count() == IndustryList.Count )
                    {
                        IndustryTxt = Resources.TextResourcing.Mobile.allIndustries;
                    } else if (IndustryList.Where(x => x.Selected == true).Count() == 1)
                    {
                        IndustryTxt = Resources.TextResourcing.Mobile.aIndustry;
                    } else
                    {
                        IndustryTxt = string.Format(Resources.TextResourcing.Mobile.someIndustries, IndustryList.Where(x => x.Selected == true).Count());
                    }
                }
                else
                {
                    IndustryTxt = Resources.TextResourcing.Mobile.allIndustries;
                }

                // Selects the matching JobTypeItemList entry and shows the resource jobtype_ plus
                // its lower-cased Id. An unmatched Id leaves the allJobTypes text that Clear set.
                if (!string.IsNullOrEmpty(JobType))
                {
                    foreach (var j in JobTypeItemList)
                    {
                        if (JobType == j.Id)
                        {
                            j.Selected = true;
                            JobTypeTxt = Resources.TextResourcing.Mobile.ResourceManager.GetString("jobtype_" + j.Id.ToLower());
                        }
                    }
                }
                else
                {
                    JobTypeTxt = Resources.TextResourcing.Mobile.allJobTypes;
                }

                // Advanced filters open the panel automatically only when ShowExpand is false,
                // which happens only when GetLists found no config data. History is hidden along
                // with it.
                if ( !string.IsNullOrEmpty(JobType) || Industries.Count > 0 || !string.IsNullOrEmpty(JobTitle))
                {
                    if ( !ShowExpand )
                    {
                        OpenSearch = true;
                        HasHistory = false;
                    }
                }

                if (Proximity == 1)
                {
                    ProximityTxt = string.Format(Resources.TextResourcing.Mobile.mileProx, Proximity.ToString());
                }
                else
                {
                    ProximityTxt = string.Format(Resources.TextResourcing.Mobile.milesProx, Proximity.ToString());
                }

                // Each list ends with the entry matching the stored value Selected and every other
                // entry cleared. When no entry matches, none is selected.
                ProxList = ProxList
                    .Select(x =>
                    {
                        if (x.Id == searchRecent.Proximity.ToString())
                        {
                            x.Selected = true;
                        }
                        else
                        {
                            x.Selected = false;
                        }
                        return x;
                    })
                    .ToList();

                PostedList = PostedList
                    .Select(x =>
                    {
                        if (x.Id == searchRecent.Posted)
                        {
                            x.Selected = true;
                        }
                        else
                        {
                            x.Selected = false;
                        }
                        return x;
                    })
                    .ToList();

                SortList = SortList
                    .Select(x =>
                    {
                        if (x.Text == searchRecent.Sortby)
                        {
                            x.Selected = true;
                        }
                        else
                        {
                            x.Selected = false;
                        }
                        return x;
                    })
                    .ToList();

                Posted = searchRecent.Posted;
                // The Posted text uses the same postedCap_ resource key that SortOptions and Clear
                // use.
                PostedTxt = string.Format(Resources.TextResourcing.Mobile.postedFormat, Resources.TextResourcing.Mobile.ResourceManager.GetString("postedCap_" + searchRecent.Posted));
                SortByTxt = string.Format(Resources.TextResourcing.Mobile.sortByFormat, searchRecent.Sortby);

                // Chip Ids are parsed back to EnumListType so each display text lands on its own
                // chip. The chips exist because Clear ran at the top of this branch.
                foreach (var item in SearchOptions)
                {
                    MultiItemSelectListViewModel.EnumListType type;
                    Enum.TryParse(item.Id, out type);

                    switch (type)
                    {
                        case MultiItemSelectListViewModel.EnumListType.Sort:
                            item.Text = SortByTxt;
                            break;
                        case MultiItemSelectListViewModel.EnumListType.Posted:
                            item.Text = PostedTxt;
                            break;
                        case MultiItemSelectListViewModel.EnumListType.Prox:
                            item.Text = ProximityTxt;
                            break;
                        case MultiItemSelectListViewModel.EnumListType.JobType:
                            item.Text = JobTypeTxt;
                            break;
                        case MultiItemSelectListViewModel.EnumListType.Ind:
                            item.Text = IndustryTxt;
                            break;
                    }
                }
            } else
            {
                // With no stored search, the filters take Clear's defaults.
                Clear();
            }

            setCountryTxt();
        }

        /// <summary>
        /// Shortens the UK name and both US names, and shows any other stored name unchanged. For
        /// example, "United States of America" gives "Searching USA" and "France" gives "Searching
        /// France".
        /// </summary>
        public void setCountryTxt()
        {
            string country = Barrel.Current.Get<string>(key: "countryName");
            string countryTxt = "";

            switch (country)
            {
                case "United Kingdom":
                    countryTxt = "UK";
                    break;
                case "United States":
                    countryTxt = "USA";
                    break;
                case "United States of America":
                    countryTxt = "USA";
                    break;
                default:
                    countryTxt = country;
                    break;
            }

            CountryTxt = "Searching " + countryTxt;
        }

        /// <summary>
        /// Adds one entry per FillProximity value. The Id is the number as a string, which
        /// SortOptions parses back and Clear matches as "25". The value 1 gets the singular
        /// proxMile text, and every other value gets proxMiles.
        /// </summary>
        private List<SelectableItem> SetProxToSelect()
        {
            var list = FillProximity();
            List<SelectableItem> newList = new List<SelectableItem>();

            foreach (int i in list)
            {
                newList.Add(new SelectableItem()
                {
                    Id = i.ToString(),
                    Text = i == 1 ? string.Format(Resources.TextResourcing.Mobile.ResourceManager.GetString("proxMile"), i.ToString()) : string.Format(Resources.TextResourcing.Mobile.ResourceManager.GetString("proxMiles"), i.ToString()),
                    Selected = false,
                });
            }

            return newList;
        }
        /// <summary>
        /// The Id is each FillPosted string and the Text is its posted_ resource. "7" starts
        /// selected, matching the Posted default set by Clear.
        /// </summary>
        private List<SelectableItem> SetPostedToSelect()
        {
            var list = FillPosted();
            List<SelectableItem> newList = new List<SelectableItem>();

            foreach (string i in list)
            {
                newList.Add(new SelectableItem()
                {
                    Id = i,
                    Text = Resources.TextResourcing.Mobile.ResourceManager.GetString("posted_" + i),
                    Selected = false,
                });
            }

            newList = newList
               .Select(x =>
               {
                   if (x.Id == "7")
                   {
                       x.Selected = true;
                   }
                   return x;
               })
               .ToList();

            return newList;
        }
        /// <summary>
        /// The Id and Text are both the sort string itself. "Best Match" starts selected, matching
        /// the SortBy default set by Clear and used by SetSearch.
        /// </summary>
        private List<SelectableItem> SetSortByToSelect()
        {
            var list = FillSortby();
            List<SelectableItem> newList = new List<SelectableItem>();

            foreach (string s in list)
            {
                newList.Add(new SelectableItem()
                {
                    Id = s,
                    Text = s,
                    Selected = false,
                });
            }

            newList = newList
               .Select(x =>
               {
                   if (x.Text == "Best Match")
                   {
                       x.Selected = true;
                   }
                   return x;
               })
               .ToList();

            return newList;
        }

        /// <summary>
        /// Also removes RecentSearch from the Barrel, so the next SetSearch finds no stored search
        /// and keeps Clear's defaults.
        /// </summary>
        async Task ClearSearch()
        {
            Clear();

            Barrel.Current.Empty("RecentSearch");
        }

        /// <summary>
        /// Unlike CountryClick, this navigates to a full CountryPage and does not update CountryTxt
        /// itself. Any countryName stored in the meantime is shown when setCountryTxt runs on the
        /// next OnAppearing.
        /// </summary>
        async Task ChangeCountry()
        {
            isCountrySelecting = true;
            await Application.Current.MainPage.Navigation.PushAsync(new Views.Help.CountryPage());
        }

        /// <summary>
        /// Resets every filter to its default: no text, no job type or industries, Proximity 25,
        /// Posted "7" and SortBy "Best Match". It also rebuilds the chips. Because of those
        /// defaults, isSearchEmpty returns false afterwards.
        /// </summary>
        public void Clear()
        {
            Keywords = null;
            ShowKwdTxtbox = false;
            Location = null;
            ShowLocTxtbox = false;
            JobTitle = null;
            ShowJTitleTxtbox = false;

            // Selection flags are cleared on the existing items rather than on new lists, so
            // PopupOptions and SetSearch see the reset state.
            foreach ( var j in JobTypeItemList )
            {
                if ( j.Selected )
                {
                    j.Selected = false;
                }
            }

            foreach (var j in IndustryList)
            {
                if (j.Selected)
                {
                    j.Selected = false;
                }
            }

            Industries = new List<string>();
            JobType = null;
            Proximity = 25;
            // The defaults are reselected in each list, so the next popup opens with 25, "7" and
            // "Best Match" marked.
            ProxList = ProxList
              .Select(x =>
              {
                  if (x.Id == "25")
                  {
                      x.Selected = true;
                  } else
                  {
                      x.Selected = false;
                  }
                  return x;
              })
              .ToList();
            PostedList = PostedList
               .Select(x =>
               {
                   if (x.Id == "7")
                   {
                       x.Selected = true;
                   }
                   else
                   {
                       x.Selected = false;
                   }
                   return x;
               })
               .ToList();
            SortList = SortList
               .Select(x =>
               {
                   if (x.Text == "Best Match")
                   {
                       x.Selected = true;
                   }
                   else
                   {
                       x.Selected = false;
                   }
                   return x;
               })
               .ToList();

            // With Proximity just set to 25, this takes the plural branch.
            if (Proximity == 1)
            {
                ProximityTxt = string.Format(Resources.TextResourcing.Mobile.mileProx, Proximity.ToString());
            }
            else
            {
                ProximityTxt = string.Format(Resources.TextResourcing.Mobile.milesProx, Proximity.ToString());
            }
            JobTypeTxt = Resources.TextResourcing.Mobile.allJobTypes;
            IndustryTxt = Resources.TextResourcing.Mobile.allIndustries;
            Posted = "7";
            PostedTxt = string.Format(Resources.TextResourcing.Mobile.postedFormat, Resources.TextResourcing.Mobile.ResourceManager.GetString("postedCap_7"));
            SortBy = "Best Match";
            SortByTxt = string.Format(Resources.TextResourcing.Mobile.sortByFormat, SortBy);

            // SearchOptions is rebuilt from scratch in a fixed order. The Ids are the enum names
            // that SortOptions, SetSearch and PopupOptions' toSelect all look up.
            SearchOptions.Clear();
            SearchOptions.Add(new SelectableItem(MultiItemSelectListViewModel.EnumListType.Prox.ToString(), ProximityTxt, false));
            SearchOptions.Add(new SelectableItem(MultiItemSelectListViewModel.EnumListType.JobType.ToString(), JobTypeTxt, false));
            SearchOptions.Add(new SelectableItem(MultiItemSelectListViewModel.EnumListType.Ind.ToString(), IndustryTxt, false));
            SearchOptions.Add(new SelectableItem(MultiItemSelectListViewModel.EnumListType.Posted.ToString(), PostedTxt, false));
            SearchOptions.Add(new SelectableItem(MultiItemSelectListViewModel.EnumListType.Sort.ToString(), SortByTxt, false));
        }
    }
}
