/*
 * Loads one saved job search from the remote saved-search service, lets the user change its
 * filters, and sends the changed search back. The constructor fetches the search into
 * SavedSearchData, builds the option lists from the cached "DataList" configuration, and queues
 * SetSelected, which marks the saved choices and fills the SearchOptions summary rows. Tapping a
 * summary row opens a popup built by PopupOptions, and SortOptions then copies what was picked
 * into SavedSearchData and the row texts. OnEditSearch turns SavedSearchData into a
 * JobSearchQuery, posts it, updates the email alert when it was changed, and closes the page. All
 * three service calls sign their requests with the same header, built from stored session
 * preferences.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using com.LanvoTo.MobileAppService;
using com.lanvoto.SavedSearchService;
using PelsaTix.Helpers;
using PelsaTix.Models;
using PelsaTix.Resources.TextResourcing;
using PelsaTix.Views;
using MonkeyCache.FileStore;
using MvvmHelpers.Commands;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using static System.Net.WebRequest;

namespace PelsaTix.ViewModels
{
    public class EditSavedSearchViewModel : ViewModelBase
    {
        private string _industrySelectCount;

        private string _salaryFromTxt;
        private string _salaryToTxt;

        private bool _emailAlertActive;
        private bool _showSNameTxtbox;
        private bool _showKwdTxtbox;
        private bool _showJTitleTxtbox;
        private bool _showLocTxtbox;

        private List<SearchListModel> _searchListModel;

        public ObservableCollection<SearchSalary> SalaryFromList { get; set; }
        public ObservableCollection<SearchSalary> SalaryToList { get; set; }

        /// <summary>
        /// Set to true by ItemSelect and SelectEmailAlert whenever the email alert value is
        /// changed. OnEditSearch calls the alert service only when this is true, so a save that
        /// leaves the alert alone sends just the search change.
        /// </summary>
        public bool EmailAlertChange { get; set; }

        /// <summary>
        /// The getter never reads the backing field and recounts the selected industries on every
        /// read, so assigning any value only raises the change notification. Callers assign the
        /// fresh count after they change selections so that bound views read the getter again.
        /// </summary>
        public string IndustrySelectCount
        {
            get => IndustryList.Where(x => x.Selected).Count().ToString();
            set
            {
                _industrySelectCount = value;
                OnPropertyChanged(nameof(IndustrySelectCount));
            }
        }

        public string SalaryFromTxt
        {
            get => _salaryFromTxt;
            set { _salaryFromTxt = value; OnPropertyChanged(nameof(SalaryFromTxt)); }
        }

        public string SalaryToTxt
        {
            get => _salaryToTxt;
            set { _salaryToTxt = value; OnPropertyChanged(nameof(SalaryToTxt)); }
        }

        public bool EmailAlertActive
        {
            get => _emailAlertActive;
            set { _emailAlertActive = value; OnPropertyChanged(nameof(EmailAlertActive)); }
        }

        public bool ShowSNameTxtbox
        {
            get => _showSNameTxtbox;
            set { _showSNameTxtbox = value; OnPropertyChanged(nameof(ShowSNameTxtbox)); }
        }

        public bool ShowKwdTxtbox
        {
            get => _showKwdTxtbox;
            set { _showKwdTxtbox = value; OnPropertyChanged(nameof(ShowKwdTxtbox)); }
        }

        public bool ShowJTitleTxtbox
        {
            get => _showJTitleTxtbox;
            set { _showJTitleTxtbox = value; OnPropertyChanged(nameof(ShowJTitleTxtbox)); }
        }

        public bool ShowLocTxtbox
        {
            get => _showLocTxtbox;
            set { _showLocTxtbox = value; OnPropertyChanged(nameof(ShowLocTxtbox)); }
        }

        /// <summary>
        /// Holds one entry per list type (Prox, JobType, Ind, Posted, Sort, Email), built once in
        /// GetLists. SetSelected, ItemSelect, SelectAll and ClearAll all find entries with
        /// SingleOrDefault on ListType, so adding a second entry of the same type would make those
        /// lookups throw.
        /// </summary>
        public List<SearchListModel> SearchListModel
        {
            get => _searchListModel;
            set { _searchListModel = value; OnPropertyChanged(nameof(SearchListModel)); }
        }

        public AsyncCommand<SelectableItem> SelectCommand { get; }
        public AsyncCommand<MultiItemSelectListViewModel.EnumListType> SelectAllCommand { get; }
        public AsyncCommand<MultiItemSelectListViewModel.EnumListType> ClearAllCommand { get; }

        /// <summary>
        /// The working copy of the search. Every selection handler writes into it, SetLinkText
        /// reads it to build the summary texts, and OnEditSearch converts it into the query that is
        /// posted.
        /// </summary>
        public SavedSearchModel SavedSearchData { get; set; }

        public ObservableCollection<SelectableItem> IndustryList { get; set; }
        public ObservableCollection<SelectableItem> JobTypeItemList { get; set; }
        public ObservableCollection<SelectableItem> EmailAlertList { get; set; }

        public AsyncCommand LoadItemsCommand { get; }
        public AsyncCommand<SelectableItem> IndustryTapped { get; }
        public AsyncCommand<SelectableItem> JobTypeTapped { get; }
        public AsyncCommand<SelectableItem> EmailAlertTapped { get; }
        public AsyncCommand<SearchSalary> SalaryFromTapped { get; }
        public AsyncCommand<SearchSalary> SalaryToTapped { get; }

        public AsyncCommand EditSearchCommand { get; }

        //Lists
        public List<SelectableItem> ProxList { get; set; }

        /// <summary>
        /// After SetSelected this list holds the same item objects as the Posted entry of
        /// SearchListModel, so PopupOptions copies them with their current Selected flags into the
        /// popup.
        /// </summary>
        public List<SelectableItem> PostedList { get; set; }

        /// <summary>
        /// Items here are matched by Text rather than by Id, because SetSortByToSelect gives each
        /// item the same value for both and SavedSearchData.Sortby stores the text.
        /// </summary>
        public List<SelectableItem> SortList { get; set; }

        //ListBuilders
        public AsyncCommand JobTypeCommand { get; }

        public AsyncCommand IndustryCommand { get; }
        public AsyncCommand ProximityCommand { get; }
        public AsyncCommand PostedCommand { get; }
        public AsyncCommand SortbyCommand { get; }

        public AsyncCommand PrivacyPolicyCommand { get; }
        public AsyncCommand GetLocationCommand { get; }



        /// <summary>
        /// Bound to the summary rows in SearchOptions. The tapped row's Id is an EnumListType name,
        /// which SearchOptionClick passes on to pick the list the popup starts with.
        /// </summary>
        public AsyncCommand<SelectableItem> SearchOptionTapped { get; }

        private bool _salaryOpen;

        private string _proximityTxt;
        private string _jobTypeTxt;
        private string _industryTxt;
        private string _postedTxt;
        private string _posted;
        private string _sortByTxt;

        public bool SalaryOpen
        {
            get => _salaryOpen;
            set { _salaryOpen = value; OnPropertyChanged(nameof(SalaryOpen)); }
        }

        public string ProximityTxt
        {
            get { return _proximityTxt; }
            set { _proximityTxt = value; OnPropertyChanged("ProximityTxt"); }
        }

        public string JobTypeTxt
        {
            get { return _jobTypeTxt; }
            set { _jobTypeTxt = value; OnPropertyChanged("JobTypeTxt"); }
        }

        public string IndustryTxt
        {
            get { return _industryTxt; }
            set { _industryTxt = value; OnPropertyChanged("IndustryTxt"); }
        }

        public string PostedTxt
        {
            get { return _postedTxt; }
            set { _postedTxt = value; OnPropertyChanged("PostedTxt"); }
        }

        public string Posted
        {
            get { return _posted; }
            set { _posted = value; OnPropertyChanged("Posted"); }
        }

        public string SortByTxt
        {
            get { return _sortByTxt; }
            set { _sortByTxt = value; OnPropertyChanged("SortByTxt"); }
        }

        /// <summary>
        /// Summary rows shown on the page, one for each list except email alerts. Each row's Id is
        /// the enum name of its list, such as "Prox", and SortOptions finds rows by that name to
        /// rewrite their Text after a popup closes.
        /// </summary>
        public ObservableCollection<SelectableItem> SearchOptions
        {
            get { return _searchOptions; }
            set
            {
                _searchOptions = value; OnPropertyChanged("SearchOptions");
            }
        }

        private ObservableCollection<SelectableItem> _searchOptions = new ObservableCollection<SelectableItem>();


        /// <summary>
        /// Construction order matters: the saved search is fetched first, the collections are
        /// created, GetLists fills them, and SetSelected is queued to run once the constructor has
        /// returned.
        /// </summary>
        public EditSavedSearchViewModel(string id)
        {
            // GetFullSavedSearch is called directly, so the view model is not built until the
            // service answers or all attempts have ended.
            SavedSearchData = GetFullSavedSearch(id);

            // An empty Id means the fetch failed; GetFullSavedSearch has already shown a popup.
            // PopAsync is started but not awaited, so the rest of the constructor still runs on
            // the empty model.
            if (string.IsNullOrEmpty(SavedSearchData.Id))
            {

                Application.Current.MainPage.Navigation.PopAsync();
            }

            EditSearchCommand = new AsyncCommand(OnEditSearch);
            IndustryTapped = new AsyncCommand<SelectableItem>(SelectIndustry);
            JobTypeTapped = new AsyncCommand<SelectableItem>(SelectJobType);
            EmailAlertTapped = new AsyncCommand<SelectableItem>(SelectEmailAlert);
            SalaryFromTapped = new AsyncCommand<SearchSalary>(SelectFromSalary);
            SalaryToTapped = new AsyncCommand<SearchSalary>(SelectToSalary);

            // These collections must exist before GetLists runs, because GetLists adds items to
            // them rather than creating them.
            IndustryList = new ObservableCollection<SelectableItem>();
            JobTypeItemList = new ObservableCollection<SelectableItem>();
            EmailAlertList = new ObservableCollection<SelectableItem>();
            SalaryToList = new ObservableCollection<SearchSalary>();
            SalaryFromList = new ObservableCollection<SearchSalary>();

            ProxList = new List<SelectableItem>();
            PostedList = new List<SelectableItem>();
            SortList = new List<SelectableItem>();

            SearchOptionTapped = new AsyncCommand<SelectableItem>(SearchOptionClick);

            PrivacyPolicyCommand = new AsyncCommand(PrivacyPolicy);
            GetLocationCommand = new AsyncCommand(GetUserLocation);

            SelectCommand = new AsyncCommand<SelectableItem>(ItemSelect);
            SelectAllCommand = new AsyncCommand<MultiItemSelectListViewModel.EnumListType>(SelectAll);
            ClearAllCommand = new AsyncCommand<MultiItemSelectListViewModel.EnumListType>(ClearAll);

            GetLists();

            // Queued on the main thread and not awaited, so the saved selections are applied
            // after the constructor returns.
            Device.BeginInvokeOnMainThread(() => PerformInitTasks(id));
            SalaryOpen = false;
            EmailAlertChange = false;

            // Any alert value other than 0 counts as active, so both 100 (Instant) and 1 (Daily)
            // turn this on.
            EmailAlertActive = SavedSearchData.EmailAlert != 0 ? true : false;
        }
        private bool _searchNameValid;
        public bool SearchNameValid
        {
            get => _searchNameValid;
            set { _searchNameValid = value; OnPropertyChanged(nameof(SearchNameValid)); }
        }
        /// <summary>
        /// Hides the base class event with a new one. RaisePropertyChanged raises only this event,
        /// while the property setters in this class call OnPropertyChanged from the base class.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string propertyName)
        {
            // take a copy to prevent thread issues
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Fills the industry and job type lists from fixed id and label pairs, each starting
        /// unselected. GetLists fills the same collections from the cached configuration instead.
        /// </summary>
        public void CreateList()
        {
            IndustryList.Add(new SelectableItem("13", "Advertising, Media & Entertainment", false));
            IndustryList.Add(new SelectableItem("26", "Agriculture, Forestry & Fishing", false));
            IndustryList.Add(new SelectableItem("09", "Call Centre & Customer Services", false));
            IndustryList.Add(new SelectableItem("24", "Community & Sport", false));
            IndustryList.Add(new SelectableItem("11", "Contruction & Civil Engineering", false));
            IndustryList.Add(new SelectableItem("25", "Consulting & Corporate Strategy", false));
            IndustryList.Add(new SelectableItem("18", "Defence, Military & Armed Forces", false));
            IndustryList.Add(new SelectableItem("20", "Education", false));
            IndustryList.Add(new SelectableItem("03", "Engineering", false));
            IndustryList.Add(new SelectableItem("02", "Finance, Accounting & Banking", false));
            IndustryList.Add(new SelectableItem("14", "Food & Hospitality", false));
            IndustryList.Add(new SelectableItem("08", "Healthcare & Medical", false));
            IndustryList.Add(new SelectableItem("10", "HR & Recruitment", false));
            IndustryList.Add(new SelectableItem("01", "IT & Telecommunications", false));
            IndustryList.Add(new SelectableItem("07", "Legal", false));
            IndustryList.Add(new SelectableItem("21", "Manufacturing", false));
            IndustryList.Add(new SelectableItem("15", "Mining, Energy, Oil & Gas", false));
            IndustryList.Add(new SelectableItem("06", "Office & Administration", false));
            IndustryList.Add(new SelectableItem("28", "Other", false));
            IndustryList.Add(new SelectableItem("27", "Real Estate & Property", false));
            IndustryList.Add(new SelectableItem("17", "Retail & Consumer Products", false));
            IndustryList.Add(new SelectableItem("04", "Sales & Marketing", false));
            IndustryList.Add(new SelectableItem("16", "Science, Biotech & Pharmaceuticals", false));
            IndustryList.Add(new SelectableItem("23", "Self Employment", false));
            IndustryList.Add(new SelectableItem("22", "Trades & Services", false));
            IndustryList.Add(new SelectableItem("12", "Transport & Logistics", false));
            IndustryList.Add(new SelectableItem("19", "Travel & Tourism", false));

            JobTypeItemList.Add(new SelectableItem("C", "Contract", false));
            JobTypeItemList.Add(new SelectableItem("P", "Permanent", false));
        }

        /// <summary>
        /// Builds every option list and the SearchListModel entries the popups and SetSelected work
        /// on. Industries and job types come from the cached configuration; email alert, proximity,
        /// posted and sort lists are built here.
        /// </summary>
        public void GetLists()
        {
            var ss = Barrel.Current.Get<string>("DataList");

            ConfigData configData = null;
            // When the cache holds nothing under "DataList", GetSearchParams is called and the
            // cache is read a second time before deserializing.
            if (string.IsNullOrWhiteSpace(ss))
            {
                GetSearchParams();
                configData = DeserializeDataList(Barrel.Current.Get<string>("DataList"));
            }
            else
            {
                configData = DeserializeDataList(ss);
            }


            foreach (var item in configData.Industries)
                IndustryList.Add(new SelectableItem(item));

            // Replaces the collection with one sorted by label, so the industries show
            // alphabetically whatever order the configuration used.
            IndustryList = new ObservableCollection<SelectableItem>(IndustryList.OrderBy(i => i.Text).ToList());

            foreach (var item in configData.JobTypes)
                JobTypeItemList.Add(new SelectableItem(item));

            // Alert ids are the values stored in SavedSearchData.EmailAlert: 0 for none, 100 for
            // instant and 1 for daily. OnEditSearch maps 100 and 1 to the instant and daily flags
            // of the alert call.
            EmailAlertList.Add(new SelectableItem("0", "None", false));
            EmailAlertList.Add(new SelectableItem("100", "Instant", false));
            EmailAlertList.Add(new SelectableItem("1", "Daily", false));

            ProxList = SetProxToSelect();
            PostedList = SetPostedToSelect();
            SortList = SetSortByToSelect();

            SearchListModel = new List<SearchListModel>();

            // The copy gets an extra "All" item with Id "0" at the front; it exists only in this
            // list, not in JobTypeItemList. It starts selected when no job type is selected, which
            // is the case while GetLists runs.
            var jobtypes = JobTypeItemList.ToList();

            jobtypes.Insert(0, new SelectableItem()
            {
                Id = "0",
                Text = "All",
                Selected = JobTypeItemList.Where(x => x.Selected).Count() > 0 ? false : true
            });

            // Each new List copies references, not items, so the entries share their
            // SelectableItem objects with IndustryList, ProxList and the others. Marking an item
            // selected through SearchListModel is therefore seen through IndustryList too, which
            // SetSelected relies on when it counts.
            SearchListModel.Add(new SearchListModel(new List<SelectableItem>(ProxList), "Proximity", MultiItemSelectListViewModel.EnumInputType.SingleRequired, false, MultiItemSelectListViewModel.EnumListType.Prox));
            SearchListModel.Add(new SearchListModel(new List<SelectableItem>(jobtypes), "Job Type", MultiItemSelectListViewModel.EnumInputType.Single, false, MultiItemSelectListViewModel.EnumListType.JobType));
            SearchListModel.Add(new SearchListModel(new List<SelectableItem>(IndustryList), "Industries", MultiItemSelectListViewModel.EnumInputType.Multi, false, MultiItemSelectListViewModel.EnumListType.Ind));
            SearchListModel.Add(new SearchListModel(new List<SelectableItem>(PostedList), "Posted", MultiItemSelectListViewModel.EnumInputType.SingleRequired, false, MultiItemSelectListViewModel.EnumListType.Posted));
            SearchListModel.Add(new SearchListModel(new List<SelectableItem>(SortList), "Sort By", MultiItemSelectListViewModel.EnumInputType.SingleRequired, false, MultiItemSelectListViewModel.EnumListType.Sort));
            SearchListModel.Add(new SearchListModel(new List<SelectableItem>(EmailAlertList), "Email Alert", MultiItemSelectListViewModel.EnumInputType.SingleRequired, false, MultiItemSelectListViewModel.EnumListType.Email));
        }

        /// <summary>
        /// Builds one item per value from FillProximity, with the number as Id. A value of 1 uses
        /// the singular "proxMile" resource and any other uses "proxMiles", so 1 and 25 get
        /// different wording.
        /// </summary>
        private List<SelectableItem> SetProxToSelect()
        {
            var prox = FillProximity();
            var b = new List<SelectableItem>();
            foreach (var p in prox)
            {
                b.Add(new SelectableItem()
                {
                    Id = p.ToString(),
                    Text = p == 1 ? string.Format(Mobile.ResourceManager.GetString("proxMile"), p.ToString()) : string.Format(Mobile.ResourceManager.GetString("proxMiles"), p.ToString()),
                    Selected = false
                });
            }

            return b;
        }

        private List<SelectableItem> SetPostedToSelect()
        {
            var post = FillPosted();
            var b = new List<SelectableItem>();
            foreach (var p in post)
            {
                b.Add(new SelectableItem()
                {
                    Id = p,
                    Text = Mobile.ResourceManager.GetString("posted_" + p),
                    Selected = false
                });

            }

            // Preselects the item with Id "7"; SetSelected later uses "7" as the posted value when
            // the saved search has none.
            b = b.Select(x => { if (x.Id == "7") { x.Selected = true; }; return x; }).ToList();

            return b;
        }

        private List<SelectableItem> SetSortByToSelect()
        {
            var sort = FillSortby();
            var b = new List<SelectableItem>();
            foreach (var p in sort)
            {
                b.Add(new SelectableItem()
                {
                    Id = p,
                    Text = p,
                    Selected = false
                });

            }

            // Preselects "Best Match", which SetSelected also uses as the sort when the saved
            // search has none.
            b = b.Select(x => { if (x.Text == "Best Match") { x.Selected = true; }; return x; }).ToList();



            return b;
        }

        /// <summary>
        /// Copies the saved search into the lists and summary texts. It needs GetLists to have run
        /// first, since every lookup into SearchListModel assumes each list type is present.
        /// </summary>
        public void SetSelected()
        {
            if (!string.IsNullOrEmpty(SavedSearchData.Keywords))
                ShowKwdTxtbox = true;

            if (!string.IsNullOrEmpty(SavedSearchData.JobTitle))
                ShowJTitleTxtbox = true;

            if (!string.IsNullOrEmpty(SavedSearchData.Location))
                ShowLocTxtbox = true;

            // Each saved industry id is compared with every item of the Ind entry, and matching
            // items are marked. Ids that match no item are ignored.
            if (SavedSearchData.Industries.Count > 0)
            {
                foreach (var ind in SavedSearchData.Industries)
                {
                    foreach (var il in SearchListModel.Where(x => x.ListType == MultiItemSelectListViewModel.EnumListType.Ind).SingleOrDefault().SelectableItems)
                    {
                        if (ind == il.Id)
                            il.Selected = true;
                    }
                }
            }

            // Counts through IndustryList while the marking above went through SearchListModel;
            // the two agree because both lists hold the same item objects.
            IndustrySelectCount = IndustryList.Where(x => x.Selected).Count().ToString();

            // Marks only the item whose Id equals the saved job type and clears the others,
            // including the "All" item. For a saved type of "P", the Permanent item ends selected
            // and "All" ends cleared. With no saved type, the "All" flag set in GetLists stays.
            if (!string.IsNullOrEmpty(SavedSearchData.JobType))
            {

                foreach (var jtype in SearchListModel.Where(x => x.ListType == MultiItemSelectListViewModel.EnumListType.JobType).SingleOrDefault().SelectableItems)
                {
                    if (SavedSearchData.JobType == jtype.Id)
                        jtype.Selected = true;
                    else
                        jtype.Selected = false;

                }

            }

            // Only adds selections here; the assignment to EmailAlertList below clears the items
            // that do not match.
            foreach (var email in SearchListModel.Where(x => x.ListType == MultiItemSelectListViewModel.EnumListType.Email).SingleOrDefault().SelectableItems)
            {
                if (SavedSearchData.EmailAlert.ToString() == email.Id)
                    email.Selected = true;

            }

            // Missing values fall back to 25 for proximity, "7" for posted and "Best Match" for
            // sort, the same values the lists preselect, so the texts and the marked items agree.
            SavedSearchData.Proximity = SavedSearchData.Proximity != 0 ? SavedSearchData.Proximity : 25;
            SavedSearchData.Posted = string.IsNullOrEmpty(SavedSearchData.Posted) ? "7" : SavedSearchData.Posted;
            SavedSearchData.Sortby = string.IsNullOrEmpty(SavedSearchData.Sortby) ? "Best Match" : SavedSearchData.Sortby;
            SavedSearchData.EmailAlert = SavedSearchData.EmailAlert != 0 ? SavedSearchData.EmailAlert : 0;

            // The Select lambdas set Selected on each shared item as a side effect, and ToList
            // forces them to run. Afterwards ProxList, PostedList and SortList hold the same items
            // as the matching SearchListModel entries, with exactly the saved value marked when it
            // exists in the list.
            ProxList = SearchListModel.Where(x => x.ListType == MultiItemSelectListViewModel.EnumListType.Prox).SingleOrDefault().SelectableItems.Select(x => { if (x.Id == SavedSearchData.Proximity.ToString()) { x.Selected = true; } else { x.Selected = false; }; return x; }).ToList();
            PostedList = SearchListModel.Where(x => x.ListType == MultiItemSelectListViewModel.EnumListType.Posted).SingleOrDefault().SelectableItems.Select(x => { if (x.Id == SavedSearchData.Posted) { x.Selected = true; } else { x.Selected = false; }; return x; }).ToList();
            SortList = SearchListModel.Where(x => x.ListType == MultiItemSelectListViewModel.EnumListType.Sort).SingleOrDefault().SelectableItems.Select(x => { if (x.Text == SavedSearchData.Sortby) { x.Selected = true; } else { x.Selected = false; }; return x; }).ToList();
            EmailAlertList = new ObservableCollection<SelectableItem>(SearchListModel.Where(x => x.ListType == MultiItemSelectListViewModel.EnumListType.Email).SingleOrDefault().SelectableItems.Select(x => { if (x.Id == SavedSearchData.EmailAlert.ToString()) { x.Selected = true; } else { x.Selected = false; }; return x; }).ToList());

            SetLinkText();

            // Rows are cleared and rebuilt with the texts SetLinkText has just set, and their ids
            // are the enum names SortOptions later looks up. The Email list gets no row.
            SearchOptions.Clear();
            SearchOptions.Add(new SelectableItem(MultiItemSelectListViewModel.EnumListType.Prox.ToString(), ProximityTxt, false));
            SearchOptions.Add(new SelectableItem(MultiItemSelectListViewModel.EnumListType.JobType.ToString(), JobTypeTxt, false));
            SearchOptions.Add(new SelectableItem(MultiItemSelectListViewModel.EnumListType.Ind.ToString(), IndustryTxt, false));
            SearchOptions.Add(new SelectableItem(MultiItemSelectListViewModel.EnumListType.Posted.ToString(), PostedTxt, false));
            SearchOptions.Add(new SelectableItem(MultiItemSelectListViewModel.EnumListType.Sort.ToString(), SortByTxt, false));
        }

        /// <summary>
        /// Builds the summary texts from SavedSearchData alone. A null job type or "0" shows all
        /// job types; any other value is lower-cased into a "jobtype_" resource key, so "P" reads
        /// "jobtype_p".
        /// </summary>
        public void SetLinkText()
        {
            if (SavedSearchData.JobType != null && SavedSearchData.JobType != "0")
                JobTypeTxt = Mobile.ResourceManager.GetString("jobtype_" + SavedSearchData.JobType.ToLower());
            else
                JobTypeTxt = Mobile.allJobTypes;

            // A proximity of exactly 1 uses the singular format; 25 uses the plural one.
            if (SavedSearchData.Proximity == 1)
                ProximityTxt = string.Format(Mobile.mileProx, SavedSearchData.Proximity.ToString());
            else
                ProximityTxt = string.Format(Mobile.milesProx, SavedSearchData.Proximity.ToString());

            // Every industry or none both read as all industries. With 27 items and 3 saved ids
            // the plural format is filled with the count of selected items in IndustryList, and a
            // single saved id uses the one-industry text.
            if (SavedSearchData.Industries.Count == IndustryList.Count || SavedSearchData.Industries.Count == 0)
                IndustryTxt = Mobile.allIndustries;
            else if (SavedSearchData.Industries.Count > 1)
                IndustryTxt = string.Format(Mobile.someIndustries, IndustryList.Where(x => x.Selected).Count());
            else
                IndustryTxt = Mobile.oneIndustry;

            SortByTxt = string.Format(Mobile.sortByFormat, SavedSearchData.Sortby);

            // The posted value is appended to "postedCap_", so "7" reads the "postedCap_7"
            // resource.
            PostedTxt = string.Format(Mobile.postedFormat, Mobile.ResourceManager.GetString("postedCap_" + SavedSearchData.Posted));
        }

        /// <summary>
        /// Acts on the one SearchListModel entry whose IsSelected is true and applies the input
        /// rule of that entry's Type. The tapped item must belong to that entry, since its index is
        /// looked up there. After changing the flags, the chosen value is written into
        /// SavedSearchData for that list type.
        /// </summary>
        private async Task ItemSelect(SelectableItem item)
        {
            // SingleOrDefault throws when more than one entry is marked IsSelected.
            var sl = SearchListModel.Where(x => x.IsSelected).SingleOrDefault();

            var p = sl.SelectableItems.IndexOf(item);
            var n = new List<SelectableItem>();
            // Single lists allow zero or one choice. Tapping an unselected item clears any other
            // selection first; tapping the selected item turns it off and leaves nothing selected.
            if (sl.Type == MultiItemSelectListViewModel.EnumInputType.Single)
            {
                if (!item.Selected)
                {
                    foreach (var j in sl.SelectableItems)
                    {
                        if (j.Id != item.Id && j.Selected)
                            j.Selected = false;

                        n.Add(j);
                    }
                }
                else
                    n = sl.SelectableItems;


                // The toggle is applied by index to the same item object that was tapped.
                n[p].Selected = !item.Selected;

                sl.SelectableItems = n;
            }
            else if (sl.Type == MultiItemSelectListViewModel.EnumInputType.SingleRequired)
            {
                if (!item.Selected)
                {
                    foreach (var j in sl.SelectableItems)
                    {
                        if (j.Id != item.Id && j.Selected)
                            j.Selected = false;

                        n.Add(j);
                    }
                }
                else
                    n = sl.SelectableItems;

                // SingleRequired lists always end with the tapped item selected, so tapping the
                // current choice again keeps it.
                n[p].Selected = true;

                sl.SelectableItems = n;
            }
            else
            {
                // Multi lists just flip the tapped item and leave the rest untouched.
                var listItem = sl.SelectableItems;

                listItem[p].Selected = !item.Selected;
                sl.SelectableItems = listItem;
            }

            // Prox, Sort, Posted and Email read the single selected item without a null check;
            // their SingleRequired rule keeps one item selected. Ind collects the ids of every
            // selected item.
            switch (sl.ListType)
            {
                case MultiItemSelectListViewModel.EnumListType.Prox:
                    SavedSearchData.Proximity = int.Parse(sl.SelectableItems.Where(i => i.Selected).SingleOrDefault().Id);
                    break;
                case MultiItemSelectListViewModel.EnumListType.Ind:
                    SavedSearchData.Industries = sl.SelectableItems.Where(i => i.Selected).Select(x => x.Id).ToList();
                    break;
                case MultiItemSelectListViewModel.EnumListType.Sort:
                    SavedSearchData.Sortby = sl.SelectableItems.Where(x => x.Selected).SingleOrDefault().Text;
                    break;
                case MultiItemSelectListViewModel.EnumListType.Posted:
                    SavedSearchData.Posted = sl.SelectableItems.Where(x => x.Selected).SingleOrDefault().Id;
                    break;
                case MultiItemSelectListViewModel.EnumListType.JobType:
                    // The null-conditional is needed because a Single list can end with nothing
                    // selected, which stores a null job type. Picking "All" stores "0", which
                    // SavedSearchToModel and SetLinkText treat as no job type.
                    SavedSearchData.JobType = sl.SelectableItems.Where(x => x.Selected).SingleOrDefault()?.Id;
                    break;
                case MultiItemSelectListViewModel.EnumListType.Email:
                    // Ids parse to the alert values, such as "100" to 100, and any non-zero value
                    // marks the alert as active.
                    SavedSearchData.EmailAlert = int.Parse(sl.SelectableItems.Where(x => x.Selected).SingleOrDefault().Id);
                    EmailAlertChange = true;
                    EmailAlertActive = SavedSearchData.EmailAlert != 0 ? true : false;
                    break;
            }
        }

        /// <summary>
        /// Selects every item of the list whose ListType equals type. Whatever type is passed, the
        /// saved industries are then recomputed from the Ind list.
        /// </summary>
        private async Task SelectAll(MultiItemSelectListViewModel.EnumListType type)
        {
            // The outer and inner Select calls are used only for their side effects; each ToList
            // makes the lambdas run.
            SearchListModel.Select(x => { if (x.ListType == type) { x.SelectableItems.Select(y => { y.Selected = true; return x; }).ToList(); } return x; }).ToList();
            SavedSearchData.Industries = SearchListModel.Where(x => x.ListType == MultiItemSelectListViewModel.EnumListType.Ind).SingleOrDefault().SelectableItems.Where(i => i.Selected).Select(x => x.Id).ToList();
        }

        /// <summary>
        /// Mirror of SelectAll: clears every item of the given list, then recomputes the saved
        /// industries from the Ind list, which gives an empty list when Ind was the list cleared.
        /// </summary>
        private async Task ClearAll(MultiItemSelectListViewModel.EnumListType type)
        {
            SearchListModel.Select(x => { if (x.ListType == type) { x.SelectableItems.Select(y => { y.Selected = false; return x; }).ToList(); } return x; }).ToList();
            SavedSearchData.Industries = SearchListModel.Where(x => x.ListType == MultiItemSelectListViewModel.EnumListType.Ind).SingleOrDefault().SelectableItems.Where(i => i.Selected).Select(x => x.Id).ToList();
        }


        public void OnAppearing()
        {
            base.OnAppearing();
        }

        private async Task PrivacyPolicy()
        {
            await Browser.OpenAsync(new System.Uri("https://www.jobboard.example//PolicyView.aspx?t=pp"), BrowserLaunchMode.SystemPreferred);
        }

        /// <summary>
        /// Without a connection only the no-internet popup is shown. Otherwise a result without an
        /// error message sets the location and reveals the location box, and an error message is
        /// shown in a popup.
        /// </summary>
        private async Task GetUserLocation()
        {
            if (IsNotConnected == false)
            {
                var locationModel = await GetLocation();

                if (string.IsNullOrEmpty(locationModel.ErrorMsg))
                {
                    SavedSearchData.Location = locationModel.Location;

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
        /// The row's Id names the list to start with; SortOptions applies whatever the popup
        /// returns, and an empty result leaves everything as it was.
        /// </summary>
        private async Task SearchOptionClick(SelectableItem i)
        {
            SortOptions(await PopupOptions(i.Id));
        }

        /// <summary>
        /// Builds a fresh set of lists for the popup, without the email alert list, and waits until
        /// it closes. Only an Ok result with a list is returned. Any other outcome gives an empty
        /// list, and SortOptions then changes nothing.
        /// </summary>
        private async Task<List<SearchListModel>> PopupOptions(string toSelect)
        {
            var sl = new List<SearchListModel>();

            // As in GetLists, the copy gets an "All" item with Id "0", selected when no item of
            // JobTypeItemList is selected at this moment.
            var jobtypes = JobTypeItemList.ToList();

            jobtypes.Insert(0, new SelectableItem()
            {
                Id = "0",
                Text = "All",
                Selected = JobTypeItemList.Where(x => x.Selected).Count() > 0 ? false : true
            });

            // Only the list whose enum name equals toSelect is built with true as the fourth
            // argument; the others get false. The lists are new List copies, but they share their
            // item objects with ProxList, IndustryList and the others.
            sl.Add(new SearchListModel(new List<SelectableItem>(ProxList), "Proximity", MultiItemSelectListViewModel.EnumInputType.SingleRequired, toSelect == "Prox" ? true : false, MultiItemSelectListViewModel.EnumListType.Prox));
            sl.Add(new SearchListModel(new List<SelectableItem>(jobtypes), "Job Type", MultiItemSelectListViewModel.EnumInputType.Single, toSelect == "JobType" ? true : false, MultiItemSelectListViewModel.EnumListType.JobType));
            sl.Add(new SearchListModel(new List<SelectableItem>(IndustryList), "Industries", MultiItemSelectListViewModel.EnumInputType.Multi, toSelect == "Ind" ? true : false, MultiItemSelectListViewModel.EnumListType.Ind));
            sl.Add(new SearchListModel(new List<SelectableItem>(PostedList), "Posted", MultiItemSelectListViewModel.EnumInputType.SingleRequired, toSelect == "Posted" ? true : false, MultiItemSelectListViewModel.EnumListType.Posted));
            sl.Add(new SearchListModel(new List<SelectableItem>(SortList), "Sort By", MultiItemSelectListViewModel.EnumInputType.SingleRequired, toSelect == "Sort" ? true : false, MultiItemSelectListViewModel.EnumListType.Sort));

            var popup = new MultiItemSelectListPage(sl);
            // The popup scales in from the bottom over 400 ms and out to the bottom over 300 ms.
            ScaleAnimation i = new ScaleAnimation
            {
                PositionIn = MoveAnimationOptions.Bottom,
                PositionOut = MoveAnimationOptions.Bottom,
                DurationIn = 400,
                DurationOut = 300,
            };

            popup.Animation = i;
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popup);

            var returnList = new List<SearchListModel>();
            //wait for popup to close
            var result = await popup.PopupClosedTask;

            // The closed result is a tuple of outcome and lists; anything other than Ok with a
            // non-null list falls through to the empty list created above.
            if (result != null && result.Item1 == MultiItemSelectListViewModel.EnumOutputType.Ok)
                if (result.Item2 != null)
                    returnList = result.Item2;

            return returnList;
        }

        /// <summary>
        /// Applies the lists returned by the popup. For each list type with a selected item, it
        /// updates the summary text, the matching field of SavedSearchData and the Text of the
        /// SearchOptions row whose Id is the enum name. SetSelected must have filled SearchOptions
        /// first, because each row lookup is dereferenced without a null check.
        /// </summary>
        public void SortOptions(List<SearchListModel> ops)
        {
            foreach (var item in ops)
            {
                switch (item.ListType)
                {
                    case MultiItemSelectListViewModel.EnumListType.Prox:
                        // Empty lists and lists with no selected item leave proximity unchanged.
                        // An Id of "1" uses the singular text; "25" uses the plural one and stores
                        // 25.
                        if (item.SelectableItems != null && item.SelectableItems.Count > 0)
                        {
                            var it = item.SelectableItems.Where(x => x.Selected).SingleOrDefault();
                            if (it != null)
                            {
                                if (it.Id == "1")
                                    ProximityTxt = string.Format(Mobile.mileProx, it.Id.ToString());
                                else
                                    ProximityTxt = string.Format(Mobile.milesProx, it.Id.ToString());

                                SavedSearchData.Proximity = int.Parse(it.Id);
                                SearchOptions.Where(x => x.Id == item.ListType.ToString()).SingleOrDefault().Text = ProximityTxt;
                            }
                        }
                        break;
                    case MultiItemSelectListViewModel.EnumListType.Sort:
                        if (item.SelectableItems != null && item.SelectableItems.Count > 0)
                        {
                            var it = item.SelectableItems.Where(x => x.Selected).SingleOrDefault();
                            if (it != null)
                            {
                                SavedSearchData.Sortby = it.Text;

                                SortByTxt = string.Format(Mobile.sortByFormat, it.Text);
                                SearchOptions.Where(x => x.Id == item.ListType.ToString()).SingleOrDefault().Text = SortByTxt;
                            }
                        }
                        break;
                    case MultiItemSelectListViewModel.EnumListType.Posted:
                        if (item.SelectableItems != null && item.SelectableItems.Count > 0)
                        {
                            var it = item.SelectableItems.Where(x => x.Selected).SingleOrDefault();
                            if (it != null)
                            {
                                PostedTxt = string.Format(Mobile.postedFormat, Mobile.ResourceManager.GetString("postedCap_" + it.Id));

                                SavedSearchData.Posted = it.Id;
                                SearchOptions.Where(x => x.Id == item.ListType.ToString()).SingleOrDefault().Text = PostedTxt;
                            }
                        }
                        break;
                    // Unlike the other lists, the job type row is rewritten even when nothing
                    // usable was picked. With no selection or the "All" item (Id "0"), the text
                    // shows all job types and the saved type becomes null.
                    case MultiItemSelectListViewModel.EnumListType.JobType:
                        if (item.SelectableItems != null && item.SelectableItems.Count > 0)
                        {
                            var it = item.SelectableItems.Where(x => x.Selected).SingleOrDefault();
                            if (it != null && it.Id != "0")
                            {
                                JobTypeTxt = Mobile.ResourceManager.GetString("jobtype_" + it.Id.ToLower());
                                SavedSearchData.JobType = it.Id;
                            }
                            else
                            {
                                JobTypeTxt = Mobile.allJobTypes;
                                SavedSearchData.JobType = null;
                            }

                            SearchOptions.Where(x => x.Id == item.ListType.ToString()).SingleOrDefault().Text = JobTypeTxt;
                        }
                        break;
                    // The selected items are counted against the popup's full list, so choosing
                    // every industry or none both read as all industries. For example, 3 of 27
                    // selected fills the plural format with 3.
                    case MultiItemSelectListViewModel.EnumListType.Ind:
                        if (item.SelectableItems != null && item.SelectableItems.Count > 0)
                        {
                            var it = item.SelectableItems.Where(x => x.Selected);

                            if (it != null)
                            {
                                // IndustryList is replaced with a collection over the popup's
                                // items, so the page's industry list takes on the popup's
                                // selection flags.
                                IndustryList = new ObservableCollection<SelectableItem>(item.SelectableItems);

                                SavedSearchData.Industries = it.Where(x => x.Selected).Select(s => s.Id).ToList();

                                if (it.Count() == IndustryList.Count || it.Count() == 0)
                                    IndustryTxt = Mobile.allIndustries;
                                else
                                    IndustryTxt = string.Format(Mobile.someIndustries, IndustryList.Where(x => x.Selected).Count());

                            }
                            else
                            {
                                IndustryTxt = Mobile.allIndustries;
                            }

                            SearchOptions.Where(x => x.Id == item.ListType.ToString()).SingleOrDefault().Text = IndustryTxt;
                        }
                        break;

                }
            }
        }

        /// <summary>
        /// Runs on the main thread after the constructor has returned, so SetSelected finds the
        /// lists GetLists built. The busy flag is raised around the work and the page title is set
        /// to the search name.
        /// </summary>
        private async Task PerformInitTasks(string ssID)
        {
            IsBusy = true;

            Title = SavedSearchData.SearchName;

            SetSelected();

            IsBusy = false;
        }

        /// <summary>
        /// Builds the query, hands the post to EditSavedSearch, which queues it on the main thread
        /// and returns at once, then calls the alert service only if the alert was changed. After a
        /// 300 ms pause the page is popped.
        /// </summary>
        private async Task OnEditSearch()
        {
            var mm = SavedSearchToModel(SavedSearchData);

            EditSavedSearch(SavedSearchData.Id, mm);

            if (EmailAlertChange)
            {
                // Alert value 100 becomes instant=true and daily=false, 1 becomes daily=true and
                // instant=false, and 0 sends false for both. The count argument is always 50.
                EmailAlert(SavedSearchData.Id, SavedSearchData.EmailAlert == 100 ? true : false, SavedSearchData.EmailAlert == 1 ? true : false, 50);
            }
            await Task.Delay(300);
            await Application.Current.MainPage.Navigation.PopAsync();
        }

        /// <summary>
        /// Flips the tapped item in IndustryList, then refreshes the selected count and rebuilds
        /// the saved industry ids from every selected item.
        /// </summary>
        public async Task SelectIndustry(SelectableItem item)
        {
            var i = IndustryList.IndexOf(item);

            var list = IndustryList;

            list[i].Selected = !item.Selected;

            IndustryList = list;

            IndustrySelectCount = IndustryList.Where(x => x.Selected).Count().ToString();

            SavedSearchData.Industries = IndustryList.Where(x => x.Selected).Select(s => s.Id).ToList();
        }

        /// <summary>
        /// Makes the tapped entry the only selected "From" salary and sets its label, which gets a
        /// "From " prefix unless the Id is "0". It then disables "To" entries below the chosen
        /// amount. Every Id is parsed as an int, so a non-numeric Id throws.
        /// </summary>
        public async Task SelectFromSalary(SearchSalary item)
        {
            var i = SalaryFromList.IndexOf(item);

            var list = new ObservableCollection<SearchSalary>();
            foreach (var j in SalaryFromList)
            {
                if (j.Id != item.Id && j.Selected)
                    j.Selected = false;

                list.Add(j);
            }

            list[i].Selected = true;
            SalaryFromTxt = list[i].Id != "0" ? "From " + list[i].Text : list[i].Text;

            SalaryFromList = list;

            var list2 = new ObservableCollection<SearchSalary>();
            foreach (var j in SalaryToList)
            {
                // Picking From Id 30 disables To ids 10 and 20, leaves 40 enabled and always
                // leaves Id 0 enabled. Picking From Id 0 re-enables every To entry.
                if (int.Parse(j.Id) < int.Parse(item.Id) && int.Parse(item.Id) != 0 && int.Parse(j.Id) != 0)
                    j.IsDisabled = true;
                else
                    j.IsDisabled = false;

                list2.Add(j);
            }

            SalaryToList = list2;
        }

        /// <summary>
        /// Mirror of SelectFromSalary: the tapped entry becomes the only selected "To" salary, its
        /// label gets a "To " prefix unless the Id is "0", and "From" entries above it are
        /// disabled.
        /// </summary>
        public async Task SelectToSalary(SearchSalary item)
        {
            var i = SalaryToList.IndexOf(item);

            var list = new ObservableCollection<SearchSalary>();
            foreach (var j in SalaryToList)
            {
                if (j.Id != item.Id && j.Selected)
                    j.Selected = false;

                list.Add(j);
            }

            list[i].Selected = true;
            SalaryToTxt = list[i].Id != "0" ? "To " + list[i].Text : list[i].Text;

            SalaryToList = list;

            var list2 = new ObservableCollection<SearchSalary>();
            foreach (var j in SalaryFromList)
            {
                // Picking To Id 30 disables From ids 40 and above, while Id 0 on either side
                // disables nothing.
                if (int.Parse(j.Id) > int.Parse(item.Id) && int.Parse(item.Id) != 0 && int.Parse(j.Id) != 0)
                    j.IsDisabled = true;
                else
                    j.IsDisabled = false;

                list2.Add(j);
            }

            SalaryFromList = list2;
        }

        /// <summary>
        /// The saved job type is set before the flags change: an unselected item stores its id, and
        /// tapping the selected item stores an empty string and turns it off. Selecting a new item
        /// clears any other selected item, so at most one stays selected.
        /// </summary>
        public async Task SelectJobType(SelectableItem item)
        {
            if (!item.Selected)
                SavedSearchData.JobType = item.Id;
            else
                SavedSearchData.JobType = "";

            var i = JobTypeItemList.IndexOf(item);
            var list = new ObservableCollection<SelectableItem>();

            if (!item.Selected)
            {
                foreach (var j in JobTypeItemList)
                {
                    if (j.Id != item.Id && j.Selected)
                        j.Selected = false;

                    list.Add(j);
                }
            }
            else
                list = JobTypeItemList;


            list[i].Selected = !item.Selected;

            JobTypeItemList = list;
        }

        /// <summary>
        /// The alert value is stored and the change flag set even when the tapped item is already
        /// selected. In that case the list is left as it is, so the current choice cannot be turned
        /// off by tapping it.
        /// </summary>
        public async Task SelectEmailAlert(SelectableItem item)
        {
            SavedSearchData.EmailAlert = int.Parse(item.Id);
            EmailAlertChange = true;
            EmailAlertActive = SavedSearchData.EmailAlert == 0 ? false : true;

            var i = EmailAlertList.IndexOf(item);

            var list = new ObservableCollection<SelectableItem>();
            if (!item.Selected)
            {
                foreach (var j in EmailAlertList)
                {
                    if (j.Id != item.Id && j.Selected)
                        j.Selected = false;

                    list.Add(j);
                }

                // The tapped item was unselected on this path, so this always selects it.
                list[i].Selected = !item.Selected;
            }
            else
                list = EmailAlertList;

            EmailAlertList = list;
        }


        /// <summary>
        /// Maps the saved search onto the service query. The country code comes from the cache,
        /// empty text fields become empty strings, industries are joined with "|" (["01","13"]
        /// gives "01|13"), job type "0" becomes empty, and only a "Latest" sort sends a
        /// descending-date order, with every other sort sending an empty string.
        /// </summary>
        public JobSearchQuery SavedSearchToModel(SavedSearchModel model)
        {
            var NewSS = new JobSearchQuery
            {
                Countries = Barrel.Current.Get<string>("countryCode"),
                Days = model.Posted,
                KeywordQuery = string.IsNullOrEmpty(model.Keywords) ? "" : model.Keywords,
                LocationQuery = string.IsNullOrEmpty(model.Location) ? "" : model.Location,
                RoleQuery = string.IsNullOrEmpty(model.JobTitle) ? "" : model.JobTitle,

                MarketList = model.Industries.Count > 0 ? string.Join("|", model.Industries.Select(n => n.ToString()).ToArray()) : "",
                JobType = string.IsNullOrEmpty(model.JobType) || model.JobType == "0" ? "" : model.JobType,
                SortOrder = model.Sortby == "Latest" ? "EXPLORER_DATE_DESC" : "",
                Proximity = model.Proximity
            };

            return NewSS;
        }

        /// <summary>
        /// The whole request is queued on the main thread and the method returns before it runs.
        /// The body builds the signed header, serializes the query as XML and posts it.
        /// </summary>
        public void EditSavedSearch(string id, JobSearchQuery Model)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                var sid = Preferences.Get("sessionID", string.Empty);
                var cid = Preferences.Get("clientID", string.Empty);
                var token = Preferences.Get("authToken", string.Empty);

                string hashString = null;
                // The nonce uses as many random bytes as the session id has characters, encoded as
                // base64 and upper-cased. A 32-character session id gives 32 bytes and a
                // 44-character nonce.
                var rndBytes = new byte[sid.Length];
                (new RNGCryptoServiceProvider()).GetBytes(rndBytes);
                var nonce = Convert.ToBase64String(rndBytes).ToUpper();
                using (var hs = new SHA256Managed())
                {
                    var clientsecret = sid + nonce;
                    // The hash covers the session id followed by the nonce, and the nonce is
                    // appended in clear after the base64 hash.
                    hashString = Convert.ToBase64String(hs.ComputeHash(Encoding.Default.GetBytes(clientsecret))) + nonce;
                }

                // The header value is the hash and nonce, a colon, then the stored token.
                var auth = string.Format("{0}:{1}", hashString, token);

                string responseString = null;

                var postUrl = string.Format("https://www.jobboard.example/services/SavedSearchService.svc/Change?id={0}", id);


                string ps = null;
                // DataContractSerializer writes the query as XML into memory, and the text is read
                // back out so it can be sent as the body of every attempt.
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    var serializer = new DataContractSerializer(typeof(JobSearchQuery));
                    serializer.WriteObject(memoryStream, Model);
                    // WriteObject leaves the stream positioned at its end; without rewinding,
                    // ReadToEnd would return an empty string.
                    memoryStream.Seek(0, SeekOrigin.Begin);

                    using (StreamReader streamReader = new StreamReader(memoryStream))
                    {
                        ps = streamReader.ReadToEnd();
                    }
                }
                try
                {
                    // Up to three attempts are made while no response has arrived. The try block
                    // encloses the whole loop, so a WebException ends every remaining attempt.
                    for (var i = 0; (responseString == null && i < 3); i++)
                    {
                        // A new request is created on each pass, and the XML body is written to it
                        // before sending.
                        var req = (HttpWebRequest)WebRequest.Create(postUrl);
                        req.Method = "POST";
                        req.ContentType = "text/xml";
                        req.Headers.Add("x-jsclient", cid);
                        req.Headers.Add("x-jsauth", auth);
                        // Timeout is in milliseconds, so each attempt waits up to 30 seconds.
                        req.Timeout = 30000;

                        using (StreamWriter writer = new StreamWriter(req.GetRequestStream()))
                        {
                            writer.Write(ps);
                        }
                        responseString = SendRequest(req);
                    }
                }
                catch (WebException)
                {
                    System.Console.WriteLine("");
                }

                // The page closes either way, so a change that did not reach the service is told.
                if (responseString == null)
                    Popup.StartPopup("Failed to save the search changes");
            });

        }

        /// <summary>
        /// Fetches the saved search with the same signed header, retrying up to three times while
        /// no response arrives, and deserializes the XML reply into a SavedSearchItem. A null or
        /// empty reply shows a popup and returns a new SavedSearchModel, whose empty Id the
        /// constructor checks.
        /// </summary>
        public SavedSearchModel GetFullSavedSearch(string id)
        {
            var sid = Preferences.Get("sessionID", string.Empty);
            var cid = Preferences.Get("clientID", string.Empty);
            var token = Preferences.Get("authToken", string.Empty);

            string hashString = null;
            var rndBytes = new byte[sid.Length];
            (new RNGCryptoServiceProvider()).GetBytes(rndBytes);
            var nonce = Convert.ToBase64String(rndBytes).ToUpper();
            using (var hs = new SHA256Managed())
            {
                var clientsecret = sid + nonce;
                hashString = Convert.ToBase64String(hs.ComputeHash(Encoding.Default.GetBytes(clientsecret))) + nonce;
            }
            var auth = string.Format("{0}:{1}", hashString, token);

            string responseString = null;

            var postUrl = string.Format("https://www.jobboard.example/services/SavedSearchService.svc/Get?id={0}", id);

            SavedSearchItem userSearch = null;

            try
            {
                for (var i = 0; (responseString == null && i < 3); i++)
                {
                    // No Method is set, so the request goes out as a GET.
                    var req = (HttpWebRequest)WebRequest.Create(postUrl);

                    req.Headers.Add("x-jsclient", cid);
                    req.Headers.Add("x-jsauth", auth);
                    req.Timeout = 30000;
                    responseString = SendRequest(req);
                }

                if (!string.IsNullOrEmpty(responseString))
                {
                    // The reply text is encoded as UTF-8 bytes so DataContractSerializer can read
                    // it from a stream.
                    using (var stream = new MemoryStream(new UTF8Encoding().GetBytes(responseString)))
                    {
                        userSearch = (SavedSearchItem)(new DataContractSerializer(typeof(SavedSearchItem)).ReadObject(stream));
                    }
                }
                else
                {
                    Popup.StartPopup("Failed to Saved search details");
                    return new SavedSearchModel();
                }
            }
            catch (WebException)
            {
                System.Console.WriteLine("");
            }

            return new SavedSearchModel(userSearch);
        }

        /// <summary>
        /// Sends the alert settings as query-string values with the same signed header, retrying up
        /// to three times while no response arrives. The response is not read beyond ending the
        /// retries.
        /// </summary>
        public void EmailAlert(string id, bool instant, bool daily, int count)
        {
            var sid = Preferences.Get("sessionID", string.Empty);
            var cid = Preferences.Get("clientID", string.Empty);
            var token = Preferences.Get("authToken", string.Empty);

            string hashString = null;
            var rndBytes = new byte[sid.Length];
            (new RNGCryptoServiceProvider()).GetBytes(rndBytes);
            var nonce = Convert.ToBase64String(rndBytes).ToUpper();
            using (var hs = new SHA256Managed())
            {
                var clientsecret = sid + nonce;
                hashString = Convert.ToBase64String(hs.ComputeHash(Encoding.Default.GetBytes(clientsecret))) + nonce;
            }
            var auth = string.Format("{0}:{1}", hashString, token);

            string responseString = null;

            // Booleans format as "True" or "False", so an instant alert gives
            // instant=True&daily=False in the query string.
            var postUrl = string.Format("https://www.jobboard.example/services/SavedSearchService.svc/Alert?id={0}&instant={1}&daily={2}&count={3}", id, instant, daily, count);

            try
            {
                for (var i = 0; (responseString == null && i < 3); i++)
                {
                    var req = (HttpWebRequest)WebRequest.Create(postUrl);
                    req.Method = "GET";
                    req.ContentType = "text/xml";
                    req.Headers.Add("x-jsclient", cid);
                    req.Headers.Add("x-jsauth", auth);
                    req.Timeout = 30000;

                    responseString = SendRequest(req);
                }
            }
            catch (WebException)
            {
                System.Console.WriteLine("");
            }
        }
    }
}
