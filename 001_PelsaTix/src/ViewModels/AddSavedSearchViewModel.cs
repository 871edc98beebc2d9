using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Resources;
using System.IO;
using System.Security.Cryptography;

using Xamarin.Forms;
using Xamarin.Essentials;

using MvvmHelpers.Commands;

using Rg.Plugins.Popup.Services;
using com.lanvoto.SavedSearchService;

using MonkeyCache.FileStore;
using PelsaTix.Views;
using com.LanvoTo.MobileAppService;

using Newtonsoft.Json;
using MvvmHelpers;

namespace PelsaTix.ViewModels
{
    public class AddSavedSearchViewModel : ViewModelBase
    {
        /// <summary>
        /// Summary rows for the options page. Each row's Id is the name of an EnumListType value
        /// (Prox, JobType, Ind, Posted, Sort), which SortOptions uses to find the row whose text it
        /// refreshes, and each row's Text is the matching summary string.
        /// </summary>
        private ObservableCollection<Models.SelectableItem> _searchOptions = new ObservableCollection<Models.SelectableItem>();
        public bool IsEdit { get; set; }

        string _industrySelectCount;
        public string IndustrySelectCount
        {
            get
            {
                // The getter recounts IndustryList on every read and ignores the backing field, so
                // a value given to the setter is only used to raise the change notification.
                return IndustryList.Where(x => x.Selected).Count().ToString();
            }
            set
            {
                _industrySelectCount = value;
                OnPropertyChanged(nameof(IndustrySelectCount));
            }
        }

        /// <summary>
        /// Visibility flags for the search name, keyword, job title and location text boxes.
        /// SetSelected turns the last three on when the matching SavedSearchData field is not
        /// empty, and OnAddSearch turns the name box off when the name is blank.
        /// </summary>
        bool _showSNameTxtbox;
        
        public bool ShowSNameTxtbox
        {
            get { return _showSNameTxtbox; }
            set
            {
                _showSNameTxtbox = value;
                OnPropertyChanged(nameof(ShowSNameTxtbox));
            }
        }

        bool _showKwdTxtbox;

        public bool ShowKwdTxtbox
        {
            get { return _showKwdTxtbox; }
            set
            {
                _showKwdTxtbox = value;
                OnPropertyChanged(nameof(ShowKwdTxtbox));
            }
        }

        bool _showJTitleTxtbox;

        public bool ShowJTitleTxtbox
        {
            get { return _showJTitleTxtbox; }
            set
            {
                _showJTitleTxtbox = value;
                OnPropertyChanged(nameof(ShowJTitleTxtbox));
            }
        }
        /// <summary>
        /// Also turned on by GetUserLocation once a location has been found.
        /// </summary>
        bool _showLocTxtbox;

        public bool ShowLocTxtbox
        {
            get { return _showLocTxtbox; }
            set
            {
                _showLocTxtbox = value;
                OnPropertyChanged(nameof(ShowLocTxtbox));
            }
        }

        public ObservableCollection<Models.SelectableItem> SearchOptions
        {
            get { return _searchOptions; }
            set
            {
                // Replacing the collection raises a notification, but SetSelected clears and
                // refills the existing collection instead of replacing it.
                _searchOptions = value;
                OnPropertyChanged(nameof(SearchOptions));
            }
        }

        /// <summary>
        /// Working copy of the search being edited; selections and popup results write into it, and
        /// OnAddSearch converts it into the service request.
        /// </summary>
        public Models.SavedSearchModel SavedSearchData { get; set; }
        /// <summary>
        /// Industry choices, sorted by text in GetLists. Its items are the same objects as those in
        /// the industry entry of SearchListModel.
        /// </summary>
        public ObservableCollection<Models.SelectableItem> IndustryList { get; set; }
        public ObservableCollection<Models.SelectableItem> JobTypeItemList { get; set; }
        /// <summary>
        /// Alert frequencies with Id 0 (None), 100 (Instant) and 1 (Daily); the chosen Id is parsed
        /// into SavedSearchData.EmailAlert.
        /// </summary>
        public ObservableCollection<Models.SelectableItem> EmailAlertList { get; set; }

        public AsyncCommand LoadItemsCommand { get; }
        public AsyncCommand<Models.SelectableItem> IndustryTapped { get; }
        public AsyncCommand<Models.SelectableItem> JobTypeTapped { get; }
        public AsyncCommand<Models.SelectableItem> EmailAlertTapped { get; }
        
        public AsyncCommand AddSearchCommand { get; }
        public AsyncCommand ClearSearchCommand { get; }
        public AsyncCommand PrivacyPolicyCommand { get; }
        /// <summary>
        /// Plain lists of proximity, posted and sort choices. The popups receive copies of these
        /// lists, while SetSelected rebuilds each one from its SearchListModel entry, so both hold
        /// the same item objects.
        /// </summary>
        public List<Models.SelectableItem> ProxList { get; set; }
        public List<Models.SelectableItem> PostedList { get; set; }
        public List<Models.SelectableItem> SortList { get; set; }

        /// <summary>
        /// Commands for the single-list popups shown through ItemSelectListPage; each handler
        /// writes the chosen value into SavedSearchData and a summary text.
        /// </summary>
        public AsyncCommand JobTypeCommand { get; }
        public AsyncCommand IndustryCommand { get; }
        public AsyncCommand ProximityCommand { get; }
        public AsyncCommand PostedCommand { get; }
        public AsyncCommand SortbyCommand { get; }
        public AsyncCommand GetLocationCommand { get; }

        /// <summary>
        /// Summary texts for each option. SetLinkText fills them from SavedSearchData, and
        /// SortOptions or the click handlers refresh them after a choice is made.
        /// </summary>
        string _proximityTxt;
        public string ProximityTxt
        {
            get { return _proximityTxt; }
            set
            {
                _proximityTxt = value;
                OnPropertyChanged(nameof(ProximityTxt));
            }
        }

        string _jobTypeTxt;
        public string JobTypeTxt
        {
            get { return _jobTypeTxt; }
            set
            {
                _jobTypeTxt = value;
                OnPropertyChanged(nameof(JobTypeTxt));
            }
        }
        string _industryTxt;
        public string IndustryTxt
        {
            get { return _industryTxt; }
            set
            {
                _industryTxt = value;
                OnPropertyChanged(nameof(IndustryTxt));
            }
        }
        string _postedTxt;
        public string PostedTxt
        {
            get { return _postedTxt; }
            set
            {
                _postedTxt = value;
                OnPropertyChanged(nameof(PostedTxt));
            }
        }


        /// <summary>
        /// Last posted Id chosen through PostedClick; SavedSearchData.Posted receives the same
        /// value.
        /// </summary>
        string _posted;
        public string Posted
        {
            get { return _posted; }
            set
            {
                _posted = value;
                OnPropertyChanged(nameof(Posted));
            }
        }
        string _sortByTxt;
        public string SortByTxt
        {
            get { return _sortByTxt; }
            set
            {
                _sortByTxt = value;
                OnPropertyChanged(nameof(SortByTxt));
            }
        }
        /// <summary>
        /// False only when the alert frequency is 0 (None). ItemSelect and SelectEmailAlert update
        /// it, and the constructor forces it to true.
        /// </summary>
        bool _emailAlertActive;
        public bool EmailAlertActive
        {
            get { return _emailAlertActive; }
            set
            {
                _emailAlertActive = value;
                OnPropertyChanged(nameof(EmailAlertActive));
            }
        }

        /// <summary>
        /// One entry per option list (proximity, job type, industries, posted, sort, email alert),
        /// built by GetLists. SetSelected, ItemSelect, SelectAll and ClearAll all find their list
        /// here by ListType.
        /// </summary>
        List<Models.SearchListModel> _searchListModel;

        public List<Models.SearchListModel> SearchListModel
        {
            get { return _searchListModel; }
            set
            {
                _searchListModel = value;
                OnPropertyChanged(nameof(SearchListModel));
            }
        }
        
        /// <summary>
        /// SelectCommand toggles one item of the entry marked IsSelected, SelectAll and ClearAll
        /// set every item of one list type, and SearchOptionTapped opens the combined popup for a
        /// summary row.
        /// </summary>
        public AsyncCommand<Models.SelectableItem> SelectCommand { get; }
        public AsyncCommand<MultiItemSelectListViewModel.EnumListType> SelectAllCommand { get; }
        public AsyncCommand<MultiItemSelectListViewModel.EnumListType> ClearAllCommand { get; }
        public AsyncCommand<Models.SelectableItem> SearchOptionTapped { get; }

        /// <summary>
        /// Handles a tap on an item of EmailAlertList directly, outside SearchListModel.
        /// </summary>
        public AsyncCommand<Models.SelectableItem> EmailSelectCommand { get; }

        /// <summary>
        /// Copies the incoming search into a SavedSearchModel, wires every command and then builds
        /// the option lists.
        /// </summary>
        public AddSavedSearchViewModel(PelsaTix.Models.SearchModel model)
        {
            SavedSearchData = new PelsaTix.Models.SavedSearchModel(model);
            Title = "Create a Saved Search";

            AddSearchCommand = new AsyncCommand(OnAddSearch);
            IsBusy = false;
            ClearSearchCommand = new AsyncCommand(ClearSearch);
                        
            // The collections must exist before GetLists runs, because it appends to them rather
            // than creating them.
            IndustryList = new ObservableCollection<Models.SelectableItem>();
            JobTypeItemList = new ObservableCollection<Models.SelectableItem>();
            EmailAlertList = new ObservableCollection<Models.SelectableItem>();

            ProxList = new List<Models.SelectableItem>();
            PostedList = new List<Models.SelectableItem>();
            SortList = new List<Models.SelectableItem>();

            JobTypeCommand = new AsyncCommand(JobTypeClick);
            ProximityCommand = new AsyncCommand(ProximityClick);
            IndustryCommand = new AsyncCommand(IndustryClick);
            PostedCommand = new AsyncCommand(PostedClick);
            SortbyCommand = new AsyncCommand(SortbyClick);

            PrivacyPolicyCommand = new AsyncCommand(PrivacyPolicy);

            SelectCommand = new AsyncCommand<Models.SelectableItem>(ItemSelect);
            SelectAllCommand = new AsyncCommand<MultiItemSelectListViewModel.EnumListType>(SelectAll);
            ClearAllCommand = new AsyncCommand<MultiItemSelectListViewModel.EnumListType>(ClearAll);
            GetLocationCommand = new AsyncCommand(GetUserLocation);
            SearchOptionTapped = new AsyncCommand<Models.SelectableItem>(SearchOptionClick);
            EmailSelectCommand = new AsyncCommand<Models.SelectableItem>(SelectEmailAlert);

            // GetLists is async void and awaits only when nothing is cached and the device is
            // offline. In every other case it runs to its end, including SetSelected, before the
            // next line executes.
            GetLists();

            IsEdit = false;
            // Set after GetLists, so this line decides the initial value whatever alert the lists
            // ended up selecting.
            EmailAlertActive = true;
        }

        /// <summary>
        /// Starts true; OnAddSearch sets it to false when the trimmed name is empty, and nothing in
        /// this class sets it back to true.
        /// </summary>
        bool _searchNameValid = true;

        public bool SearchNameValid
        {
            get { return _searchNameValid; }
            set
            {
                _searchNameValid = value;
                OnPropertyChanged(nameof(SearchNameValid));
            }
        }
        
        /// <summary>
        /// The properties in this class notify through OnPropertyChanged, not through this event or
        /// RaisePropertyChanged.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        // You can call the notification in all properties you want to
        public void RaisePropertyChanged(String propertyName)
        {
            // Copying the delegate to a local first means that a handler removed between the null
            // check and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Appends a fixed set of industry, job type and alert entries to the existing collections
        /// without clearing them, so a call after GetLists would add a second set. Here the None
        /// alert starts out selected.
        /// </summary>
        public void CreateList()
        {
            IndustryList.Add(new Models.SelectableItem("13", "Advertising, Media & Entertainment", false));
            IndustryList.Add(new Models.SelectableItem("26", "Agriculture, Forestry & Fishing", false));
            IndustryList.Add(new Models.SelectableItem("09", "Call Centre & Customer Services", false));
            IndustryList.Add(new Models.SelectableItem("24", "Community & Sport", false));
            IndustryList.Add(new Models.SelectableItem("11", "Contruction & Civil Engineering", false));
            IndustryList.Add(new Models.SelectableItem("25", "Consulting & Corporate Strategy", false));
            IndustryList.Add(new Models.SelectableItem("18", "Defence, Military & Armed Forces", false));
            IndustryList.Add(new Models.SelectableItem("20", "Education", false));
            IndustryList.Add(new Models.SelectableItem("03", "Engineering", false));
            IndustryList.Add(new Models.SelectableItem("02", "Finance, Accounting & Banking", false));
            IndustryList.Add(new Models.SelectableItem("14", "Food & Hospitality", false));
            IndustryList.Add(new Models.SelectableItem("08", "Healthcare & Medical", false));
            IndustryList.Add(new Models.SelectableItem("10", "HR & Recruitment", false));
            IndustryList.Add(new Models.SelectableItem("01", "IT & Telecommunications", false));
            IndustryList.Add(new Models.SelectableItem("07", "Legal", false));
            IndustryList.Add(new Models.SelectableItem("21", "Manufacturing", false));
            IndustryList.Add(new Models.SelectableItem("15", "Mining, Energy, Oil & Gas", false));
            IndustryList.Add(new Models.SelectableItem("06", "Office & Administration", false));
            IndustryList.Add(new Models.SelectableItem("28", "Other", false));
            IndustryList.Add(new Models.SelectableItem("27", "Real Estate & Property", false));
            IndustryList.Add(new Models.SelectableItem("17", "Retail & Consumer Products", false));
            IndustryList.Add(new Models.SelectableItem("04", "Sales & Marketing", false));
            IndustryList.Add(new Models.SelectableItem("16", "Science, Biotech & Pharmaceuticals", false));
            IndustryList.Add(new Models.SelectableItem("23", "Self Employment", false));
            IndustryList.Add(new Models.SelectableItem("22", "Trades & Services", false));
            IndustryList.Add(new Models.SelectableItem("12", "Transport & Logistics", false));
            IndustryList.Add(new Models.SelectableItem("19", "Travel & Tourism", false));
            
            JobTypeItemList.Add(new Models.SelectableItem("C", "Contract", false));
            JobTypeItemList.Add(new Models.SelectableItem("P", "Permanent", false));

            EmailAlertList.Add(new Models.SelectableItem("0", "None", true));
            EmailAlertList.Add(new Models.SelectableItem("100", "Instant", false));
            EmailAlertList.Add(new Models.SelectableItem("1", "Daily", false));
        }

        /// <summary>
        /// Reads the configuration from the cache key DataList, turns the deserialized industries
        /// and job types into selectable items, builds the proximity, posted, sort and alert lists,
        /// wraps them all in SearchListModel and then applies the saved search through SetSelected.
        /// </summary>
        public async void GetLists()
        {
            string json = Barrel.Current.Get<string>(key: "DataList");
            ConfigData configData = null;

            // With no cached configuration, a connection is needed. When offline, the page is
            // popped and a notice is shown; the search parameters are then requested and the cache
            // entry is read a second time.
            if (string.IsNullOrWhiteSpace(json))
            {
                if (IsNotConnected)
                {
                    await Application.Current.MainPage.Navigation.PopAsync();
                    ShowNoInternetPop();
                }
                GetSearchParams();
                configData = DeserializeDataList(Barrel.Current.Get<string>(key: "DataList"));
            }
            else
                configData = DeserializeDataList(json);

            // Items are appended to the collection created by the constructor, which is then
            // replaced by a copy holding the same objects ordered by Text, not by Id.
            foreach (Industry industry in configData.Industries)
            {
                IndustryList.Add(new Models.SelectableItem(industry));
            }
            IndustryList = new ObservableCollection<Models.SelectableItem>(IndustryList.OrderBy(i => i.Text).ToList());

            //jobtype
            foreach (JobType job in configData.JobTypes)
            {
                JobTypeItemList.Add(new Models.SelectableItem(job));
            }

            //Proximity
            ProxList = SetProxToSelect();

            PostedList = SetPostedToSelect();

            SortList = SetSortByToSelect();

            // Alert choices are added with nothing selected; SetSelected later marks the one that
            // matches SavedSearchData.EmailAlert.
            EmailAlertList.Add(new Models.SelectableItem("0", "None", false));
            EmailAlertList.Add(new Models.SelectableItem("100", "Instant", false));
            EmailAlertList.Add(new Models.SelectableItem("1", "Daily", false));


            // Each SearchListModel entry gets a new list, but the items inside are the same
            // objects as in ProxList, IndustryList and the others, so flags set through
            // SearchListModel also show up in those collections.
            SearchListModel = new List<Models.SearchListModel>();
            var jobTypes = JobTypeItemList.ToList<Models.SelectableItem>();
            // Only the job type entry gets an extra leading All item with Id 0, selected when no
            // job type is selected. JobTypeItemList itself does not contain this item.
            jobTypes.Insert(0, new Models.SelectableItem("0", "All", JobTypeItemList.Where(x => x.Selected).Count() > 0 ? false : true));
            // Proximity, posted, sort and alert are SingleRequired, job type is Single and
            // industries are Multi, which decides how ItemSelect toggles. The fourth argument is
            // false for every entry here, while PopupOptions passes true for the list it opens.
            SearchListModel.Add(new Models.SearchListModel(new List<Models.SelectableItem>(ProxList), "Proximity", MultiItemSelectListViewModel.EnumInputType.SingleRequired, false, MultiItemSelectListViewModel.EnumListType.Prox));
            SearchListModel.Add(new Models.SearchListModel(new List<Models.SelectableItem>(jobTypes), "Job Type", MultiItemSelectListViewModel.EnumInputType.Single, false, MultiItemSelectListViewModel.EnumListType.JobType));
            SearchListModel.Add(new Models.SearchListModel(new List<Models.SelectableItem>(IndustryList), "Industries", MultiItemSelectListViewModel.EnumInputType.Multi, false, MultiItemSelectListViewModel.EnumListType.Ind));
            SearchListModel.Add(new Models.SearchListModel(new List<Models.SelectableItem>(PostedList), "Posted", MultiItemSelectListViewModel.EnumInputType.SingleRequired, false, MultiItemSelectListViewModel.EnumListType.Posted));
            SearchListModel.Add(new Models.SearchListModel(new List<Models.SelectableItem>(SortList), "Sort By", MultiItemSelectListViewModel.EnumInputType.SingleRequired, false, MultiItemSelectListViewModel.EnumListType.Sort));
            SearchListModel.Add(new Models.SearchListModel(new List<Models.SelectableItem>(EmailAlertList), "Email Alert", MultiItemSelectListViewModel.EnumInputType.SingleRequired, false, MultiItemSelectListViewModel.EnumListType.Email));

            SetSelected();
        }

        /// <summary>
        /// Builds the proximity choices from FillProximity; SetSelected later picks the one that
        /// matches the saved distance.
        /// </summary>
        private List<Models.SelectableItem> SetProxToSelect()
        {
            List<int> toSelect = FillProximity();
            List<Models.SelectableItem> toReturn = new List<Models.SelectableItem>();
            foreach (int proximity in toSelect)
            {
                // The Id is the distance as text. For example, 1 gets the proxMile resource
                // formatted with "1", and 25 gets the proxMiles resource formatted with "25";
                // nothing is selected here.
                toReturn.Add(new Models.SelectableItem()
                {
                    Id = proximity.ToString(),
                    Text = proximity == 1 ? string.Format(PelsaTix.Resources.TextResourcing.Mobile.ResourceManager.GetString("proxMile"),
                            proximity.ToString()) :
                            string.Format(PelsaTix.Resources.TextResourcing.Mobile.ResourceManager.GetString("proxMiles"),
                            proximity.ToString()),
                    Selected = false,
                });
            }
            return toReturn;
        }

        /// <summary>
        /// Builds the posted choices from FillPosted, using each value as the Id and looking up its
        /// text under the key posted_ followed by that value.
        /// </summary>
        private List<Models.SelectableItem> SetPostedToSelect()
        {
            List<string> toSelect = FillPosted();
            List<Models.SelectableItem> toReturn = new List<Models.SelectableItem>();
            foreach (string posted in toSelect)
            {
                toReturn.Add(new Models.SelectableItem()
                {
                    Id = posted,
                    Text = PelsaTix.Resources.TextResourcing.Mobile.ResourceManager.GetString("posted_" + posted),
                    Selected = false
                });
            }
            // The item with Id 7 starts selected, which is the same value SetSelected uses as the
            // default. The side-effecting Select only runs because ToList forces it.
            toReturn = toReturn.Select(x =>
            {
                if (x.Id == "7")
                {
                    x.Selected = true;
                }
                return x;
            }).ToList();
            return toReturn;
        }

        /// <summary>
        /// Sort choices use the same string for Id and Text, and sort values are later compared by
        /// Text.
        /// </summary>
        private List<Models.SelectableItem> SetSortByToSelect()
        {
            List<string> toSelect = FillSortby();
            List<Models.SelectableItem> toReturn = new List<Models.SelectableItem>();
            foreach (string posted in toSelect)
            {
                toReturn.Add(new Models.SelectableItem()
                {
                    Id = posted,
                    Text = posted,
                    Selected = false
                });
            }
            toReturn = toReturn.Select(x =>
            {
                // Best Match starts selected, which matches the default that SetSelected applies.
                if (x.Text == "Best Match")
                {
                    x.Selected = true;
                }
                return x;
            }).ToList();
            return toReturn;
        }

        /// <summary>
        /// This must run after GetLists has filled SearchListModel, because every
        /// SingleOrDefault().SelectableItems below dereferences it. GetLists calls it once that
        /// list is built.
        /// </summary>
        public void SetSelected()
        {
            //Go through all and select
            if (!string.IsNullOrEmpty(SavedSearchData.Keywords))
            {
                // Text boxes for optional fields are shown only when the saved search already has
                // a value; they are never hidden here.
                ShowKwdTxtbox = true;
            }
            if (!string.IsNullOrEmpty(SavedSearchData.JobTitle))
            {
                ShowJTitleTxtbox = true;
            }
            if (!string.IsNullOrEmpty(SavedSearchData.Location))
            {
                ShowLocTxtbox = true;
            }

            //Go through all and select
            if (SavedSearchData.Industries.Count > 0)
            {
                // Each saved industry Id is matched against the items of the industry entry, and
                // Ids with no match are ignored. Those items are also in IndustryList, so the
                // count computed next sees the new flags.
                foreach (string industry in SavedSearchData.Industries)
                {
                    foreach (var i in SearchListModel.Where(x => x.ListType == MultiItemSelectListViewModel.EnumListType.Ind).SingleOrDefault().SelectableItems)
                        if (industry == i.Id)
                        {
                            i.Selected = true;
                        }
                }
            }

            //set selectedindustries count 
            IndustrySelectCount = IndustryList.Where(x => x.Selected).Count().ToString();

            //set jobtypeselected
            if (!string.IsNullOrEmpty(SavedSearchData.JobType))
            {
                // With a saved job type, exactly the item with that Id is selected and every other
                // item, including the leading All item, is cleared. With none saved, the flags
                // stay as built, so All remains selected.
                foreach (var i in SearchListModel.Where(x => x.ListType == MultiItemSelectListViewModel.EnumListType.JobType).SingleOrDefault().SelectableItems)
                    if (SavedSearchData.JobType == i.Id)
                    {
                        i.Selected = true;
                    }
                    else
                    {
                        i.Selected = false; ;
                    }
            }

            //set defaults if null
            SavedSearchData.Proximity = SavedSearchData.Proximity != 0 ? SavedSearchData.Proximity : 25;
            // Like the proximity default of 25 just above, an empty posted value becomes 7 and an
            // empty sort value becomes Best Match.
            SavedSearchData.Posted = string.IsNullOrEmpty(SavedSearchData.Posted) ? "7" : SavedSearchData.Posted;
            SavedSearchData.Sortby = string.IsNullOrEmpty(SavedSearchData.Sortby) ? "Best Match" : SavedSearchData.Sortby;
            // An alert of 0, which the alert list labels None, is replaced by 100 (Instant), so a
            // search that arrives with no alert shows Instant.
            SavedSearchData.EmailAlert = SavedSearchData.EmailAlert != 0 ? SavedSearchData.EmailAlert : 100;


            //set proximity  ProxList
            ProxList = SearchListModel.Where(x => x.ListType == MultiItemSelectListViewModel.EnumListType.Prox).SingleOrDefault().SelectableItems.Select(x =>
            {
                // Every proximity item is rewritten: the one whose Id equals the saved distance as
                // text is selected and all others are cleared. For example, a saved 10 selects the
                // item with Id "10". The result replaces ProxList with a list of the same objects.
                if (x.Id == SavedSearchData.Proximity.ToString())
                {
                    x.Selected = true;
                }
                else
                {
                    x.Selected = false;
                }
                return x;
            }).ToList();

            //setposted                 PostedList
            PostedList = SearchListModel.Where(x => x.ListType == MultiItemSelectListViewModel.EnumListType.Posted).SingleOrDefault().SelectableItems.Select(x =>
            {
                // Posted items are matched by Id, compared as strings.
                if (x.Id == SavedSearchData.Posted)
                {
                    x.Selected = true;
                }
                else
                {
                    x.Selected = false;
                }
                return x;
            }).ToList();

            //sortby                    SortList
            SortList = SearchListModel.Where(x => x.ListType == MultiItemSelectListViewModel.EnumListType.Sort).SingleOrDefault().SelectableItems.Select(x =>
            {
                // Sort items are matched by Text, since they carry the same value in Id and Text.
                if (x.Text == SavedSearchData.Sortby)
                {
                    x.Selected = true;
                }
                else
                {
                    x.Selected = false;
                }
                return x;
            }).ToList();
            
            // Alert items are matched by Id against the number as text, so 100 selects the Instant
            // item. EmailAlertList becomes a new collection that holds the same objects.
            EmailAlertList = SearchListModel.Where(x => x.ListType == MultiItemSelectListViewModel.EnumListType.Email).SingleOrDefault().SelectableItems.Select(x =>
            {
                if (x.Id == SavedSearchData.EmailAlert.ToString())
                {
                    x.Selected = true;
                }
                else
                {
                    x.Selected = false;
                }
                return x;
            }).ToObservableCollection();

            //create title text
            SetLinkText();

            // Rows are rebuilt from the texts SetLinkText just computed, and no row is added for
            // the email alert.
            SearchOptions.Clear();
            SearchOptions.Add(new Models.SelectableItem(MultiItemSelectListViewModel.EnumListType.Prox.ToString(), ProximityTxt, false));
            SearchOptions.Add(new Models.SelectableItem(MultiItemSelectListViewModel.EnumListType.JobType.ToString(), JobTypeTxt, false));
            SearchOptions.Add(new Models.SelectableItem(MultiItemSelectListViewModel.EnumListType.Ind.ToString(), IndustryTxt, false));
            SearchOptions.Add(new Models.SelectableItem(MultiItemSelectListViewModel.EnumListType.Posted.ToString(), PostedTxt, false));
            SearchOptions.Add(new Models.SelectableItem(MultiItemSelectListViewModel.EnumListType.Sort.ToString(), SortByTxt, false));
        }

        /// <summary>
        /// The tapped row's Id is a list type name, which tells PopupOptions which list to open.
        /// The results go to SortOptions, which does nothing when given an empty list.
        /// </summary>
        async Task SearchOptionClick(Models.SelectableItem i)
        {
            var returnedOptions = await PopupOptions(i.Id);
            SortOptions(returnedOptions);
        }
        /// <summary>
        /// Shows every option list except the email alert in one popup, with the tapped list marked
        /// open, and waits until the popup closes.
        /// </summary>
        private async Task<List<Models.SearchListModel>> PopupOptions(string toSelect)
        {
            List<Models.SearchListModel> popupLists = new List<Models.SearchListModel>();

            // A fresh All item is made for each popup, selected only if no job type is selected at
            // that moment.
            var jobTypes = JobTypeItemList.ToList<Models.SelectableItem>();
            jobTypes.Insert(0, new Models.SelectableItem("0", "All", JobTypeItemList.Where(x => x.Selected).Count() > 0 ? false : true));


            // The wrapping lists are new, but the items are the same objects as in ProxList,
            // IndustryList, PostedList and SortList.
            popupLists.Add(new Models.SearchListModel(new List<Models.SelectableItem>(ProxList), "Proximity", MultiItemSelectListViewModel.EnumInputType.SingleRequired, toSelect == "Prox" ? true : false, MultiItemSelectListViewModel.EnumListType.Prox));
            popupLists.Add(new Models.SearchListModel(new List<Models.SelectableItem>(jobTypes), "Job Type", MultiItemSelectListViewModel.EnumInputType.Single, toSelect == "JobType" ? true : false, MultiItemSelectListViewModel.EnumListType.JobType));
            popupLists.Add(new Models.SearchListModel(new List<Models.SelectableItem>(IndustryList), "Industries", MultiItemSelectListViewModel.EnumInputType.Multi, toSelect == "Ind" ? true : false, MultiItemSelectListViewModel.EnumListType.Ind));
            popupLists.Add(new Models.SearchListModel(new List<Models.SelectableItem>(PostedList), "Posted", MultiItemSelectListViewModel.EnumInputType.SingleRequired, toSelect == "Posted" ? true : false, MultiItemSelectListViewModel.EnumListType.Posted));
            popupLists.Add(new Models.SearchListModel(new List<Models.SelectableItem>(SortList), "Sort By", MultiItemSelectListViewModel.EnumInputType.SingleRequired, toSelect == "Sort" ? true : false, MultiItemSelectListViewModel.EnumListType.Sort));

            var popup = new Views.MultiItemSelectListPage(popupLists);
            // The popup slides in from the bottom and out to the bottom, taking 400 ms to appear
            // and 300 ms to close.
            popup.Animation = new Rg.Plugins.Popup.Animations.ScaleAnimation()
            {
                PositionIn = Rg.Plugins.Popup.Enums.MoveAnimationOptions.Bottom,
                PositionOut = Rg.Plugins.Popup.Enums.MoveAnimationOptions.Bottom,
                DurationIn = 400,
                DurationOut = 300
            };
            // The selection is read from PopupClosedTask below, not from this call.
            await PopupNavigation.Instance.PushAsync(popup);

            List<Models.SearchListModel> returnList = new List<Models.SearchListModel>();

            var result = await popup.PopupClosedTask; // await for result
            // Results are kept only when the popup closes with Ok and a list. Every other
            // outcome returns an empty list, and SortOptions then changes nothing.
            if (result != null && result.Item1 == MultiItemSelectListViewModel.EnumOutputType.Ok && result.Item2 != null)
            {
                returnList = result.Item2;
            }

            return returnList;
        }
        /// <summary>
        /// Applies the lists returned by the popup. For each list type it finds the selected item,
        /// stores its value in SavedSearchData, rebuilds the summary text and copies it into the
        /// SearchOptions row whose Id is that type's name. Lists with no items are skipped.
        /// </summary>
        public void SortOptions(List<Models.SearchListModel> ops)
        {
            foreach (var i in ops)
            {
                switch (i.ListType)
                {
                    case MultiItemSelectListViewModel.EnumListType.Prox:
                        if (i.SelectableItems != null && i.SelectableItems.Count > 0)
                        {
                            // SingleOrDefault allows at most one selected item; when none is
                            // selected, this option is left unchanged.
                            var proxTypeItem = i.SelectableItems.Where(x => x.Selected).SingleOrDefault();
                            if (proxTypeItem != null)
                            {
                                // Distance 1 uses the singular mileProx format and any other value
                                // uses the plural milesProx. For example, Id "5" gives milesProx
                                // with "5" and sets Proximity to 5.
                                if (proxTypeItem.Id == "1")
                                {
                                    ProximityTxt = string.Format(PelsaTix.Resources.TextResourcing.Mobile.mileProx, proxTypeItem.Id.ToString());
                                }
                                else
                                {
                                    ProximityTxt = string.Format(PelsaTix.Resources.TextResourcing.Mobile.milesProx, proxTypeItem.Id.ToString());
                                }
                                SavedSearchData.Proximity = int.Parse(proxTypeItem.Id);
                                // The row is found by the list type's name, such as Prox, which
                                // matches the Id given to it in SetSelected.
                                SearchOptions.Where(x => x.Id == i.ListType.ToString()).SingleOrDefault().Text = ProximityTxt;
                            }
                        }
                        break;
                    case MultiItemSelectListViewModel.EnumListType.Sort:
                        if (i.SelectableItems != null && i.SelectableItems.Count > 0)
                        {
                            var sortTypeItem = i.SelectableItems.Where(x => x.Selected).SingleOrDefault();
                            if (sortTypeItem != null)
                            {
                                // The sort value stored is the item text, which SavedSearchToModel
                                // later compares with Latest.
                                SavedSearchData.Sortby = sortTypeItem.Text;
                                SortByTxt = string.Format(PelsaTix.Resources.TextResourcing.Mobile.sortByFormat, sortTypeItem.Text);
                                SearchOptions.Where(x => x.Id == i.ListType.ToString()).SingleOrDefault().Text = SortByTxt;
                            }
                        }
                        break;
                    case MultiItemSelectListViewModel.EnumListType.Posted:
                        if (i.SelectableItems != null && i.SelectableItems.Count > 0)
                        {
                            var postedTypeItem = i.SelectableItems.Where(x => x.Selected).SingleOrDefault();
                            if (postedTypeItem != null)
                            {

                                // The posted text is looked up under postedCap_ followed by the Id
                                // and inserted into postedFormat, and the Id is stored as the
                                // posted value.
                                PostedTxt = string.Format(PelsaTix.Resources.TextResourcing.Mobile.postedFormat,
                                    PelsaTix.Resources.TextResourcing.Mobile.ResourceManager.GetString("postedCap_" + postedTypeItem.Id));
                                SavedSearchData.Posted = postedTypeItem.Id;
                                SearchOptions.Where(x => x.Id == i.ListType.ToString()).SingleOrDefault().Text = PostedTxt;
                            }
                        }
                        break;
                    case MultiItemSelectListViewModel.EnumListType.JobType:
                        if (i.SelectableItems != null && i.SelectableItems.Count > 0)
                        {
                            var jobTypeItem = i.SelectableItems.Where(x => x.Selected).SingleOrDefault();
                            // Choosing the All item (Id 0), or leaving nothing selected, clears
                            // the stored job type and shows the all-job-types text. Any other Id
                            // is lowercased to find its text, so P looks up jobtype_p.
                            if (jobTypeItem != null && jobTypeItem.Id != "0")
                            {
                                JobTypeTxt = PelsaTix.Resources.TextResourcing.Mobile.ResourceManager.GetString("jobtype_" + jobTypeItem.Id.ToLower());
                                SavedSearchData.JobType = jobTypeItem.Id;
                            }
                            else
                            {
                                JobTypeTxt = PelsaTix.Resources.TextResourcing.Mobile.allJobTypes;
                                SavedSearchData.JobType = null;
                            }
                            SearchOptions.Where(x => x.Id == i.ListType.ToString()).SingleOrDefault().Text = JobTypeTxt;
                        }
                        break;
                    case MultiItemSelectListViewModel.EnumListType.Ind:
                        if (i.SelectableItems != null && i.SelectableItems.Count > 0)
                        {
                            // The query is deferred, so it is evaluated again each time it is
                            // counted or filtered, always over the returned items.
                            var oL = from listItem in i.SelectableItems
                                     where listItem.Selected
                                     select listItem;
                            if (oL != null)
                            {
                                // IndustryList is replaced by the returned items, and the stored
                                // industries by the Ids of the selected ones.
                                IndustryList = new ObservableCollection<Models.SelectableItem>(i.SelectableItems);
                                SavedSearchData.Industries = oL.Where(x => x.Selected).Select(s => s.Id).ToList();
                                // Selecting all or none shows the all-industries text. Otherwise
                                // the count goes into someIndustries, so 3 selected gives
                                // someIndustries with 3.
                                if (oL.Count() == IndustryList.Count || oL.Count() == 0)
                                    IndustryTxt = PelsaTix.Resources.TextResourcing.Mobile.allIndustries;
                                else
                                    IndustryTxt = string.Format(PelsaTix.Resources.TextResourcing.Mobile.someIndustries, IndustryList.Where(x => x.Selected).Count());
                            }
                            else
                            {
                                IndustryTxt = PelsaTix.Resources.TextResourcing.Mobile.allIndustries;
                            }
                            SearchOptions.Where(x => x.Id == i.ListType.ToString()).SingleOrDefault().Text = IndustryTxt;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Computes every summary text from SavedSearchData. SetSelected runs it after applying
        /// defaults, so the posted and sort values are already set when they are formatted.
        /// </summary>
        public void SetLinkText()
        {
            // A null job type or 0 means all job types. Any other Id is lowercased to form the
            // resource key, so C looks up jobtype_c.
            if (SavedSearchData.JobType != null && SavedSearchData.JobType != "0")
            {
                JobTypeTxt = PelsaTix.Resources.TextResourcing.Mobile.ResourceManager.GetString("jobtype_" + SavedSearchData.JobType.ToLower());
            }
            else
            {
                JobTypeTxt = PelsaTix.Resources.TextResourcing.Mobile.allJobTypes;
            }

            if (SavedSearchData.Proximity == 1)
            {
                ProximityTxt = string.Format(PelsaTix.Resources.TextResourcing.Mobile.mileProx, SavedSearchData.Proximity.ToString());
            }
            else
            {
                ProximityTxt = string.Format(PelsaTix.Resources.TextResourcing.Mobile.milesProx, SavedSearchData.Proximity.ToString());
            }

            // Industry text has three cases. None or all stored gives the all text, more than one
            // gives someIndustries with the number of selected items in IndustryList, and exactly
            // one gives oneIndustry.
            if (SavedSearchData.Industries.Count() == IndustryList.Count || SavedSearchData.Industries.Count() == 0)
            {
                IndustryTxt = PelsaTix.Resources.TextResourcing.Mobile.allIndustries;
            }
            else if (SavedSearchData.Industries.Count > 1)
            {
                IndustryTxt = string.Format(PelsaTix.Resources.TextResourcing.Mobile.someIndustries, IndustryList.Where(x => x.Selected).Count().ToString());
            }
            else
            {
                IndustryTxt = PelsaTix.Resources.TextResourcing.Mobile.oneIndustry;
            }

            // The sort text puts the stored value straight into sortByFormat, and the posted text
            // looks up postedCap_ followed by the stored value.
            SortByTxt = string.Format(PelsaTix.Resources.TextResourcing.Mobile.sortByFormat, SavedSearchData.Sortby);

            PostedTxt = string.Format(PelsaTix.Resources.TextResourcing.Mobile.postedFormat,
                                        PelsaTix.Resources.TextResourcing.Mobile.ResourceManager.GetString("postedCap_" + SavedSearchData.Posted));
        }

        /// <summary>
        /// Toggles an item in the SearchListModel entry marked IsSelected, following that entry's
        /// input type, then copies the resulting choice into SavedSearchData. The item must belong
        /// to that entry, because its position is found with IndexOf.
        /// </summary>
        private async Task ItemSelect(Models.SelectableItem item)
        {
            var p = SearchListModel.Where(x => x.IsSelected).SingleOrDefault();
            int index = p.SelectableItems.IndexOf(item);
            List<Models.SelectableItem> newSelect = new List<Models.SelectableItem>();

            // Single: tapping an unselected item clears any other selection and selects it, while
            // tapping the selected item clears it and leaves nothing chosen. For example, with
            // Contract selected, tapping Permanent selects only Permanent, and tapping Permanent
            // again leaves no selection.
            if (p.Type == MultiItemSelectListViewModel.EnumInputType.Single)
            {
                if (!item.Selected)
                {
                    foreach (Models.SelectableItem toUnSelect in p.SelectableItems)
                    {
                        if (toUnSelect.Id != item.Id && toUnSelect.Selected)
                        {
                            toUnSelect.Selected = false;
                        }
                        newSelect.Add(toUnSelect);
                    }
                }
                else
                {
                    newSelect = p.SelectableItems;
                }
                newSelect[index].Selected = !item.Selected;
                p.SelectableItems = newSelect;
            }
            else if (p.Type == MultiItemSelectListViewModel.EnumInputType.SingleRequired)
            {
                // SingleRequired: the tapped item always ends up selected and the others are
                // cleared, so tapping the current choice changes nothing and the list never
                // becomes empty.
                if (!item.Selected)
                {
                    foreach (Models.SelectableItem toUnSelect in p.SelectableItems)
                    {
                        if (toUnSelect.Id != item.Id && toUnSelect.Selected)
                        {
                            toUnSelect.Selected = false;
                        }
                        newSelect.Add(toUnSelect);
                    }
                }
                else
                {
                    newSelect = p.SelectableItems;
                }
                newSelect[index].Selected = true;
                p.SelectableItems = newSelect;
            }
            else
            {
                // Multi: only the tapped item flips, and the others keep their state.
                var i = p.SelectableItems;
                i[index].Selected = !item.Selected;
                p.SelectableItems = i;
            }

            // For the required lists, SingleOrDefault finds the one selected item. Job type uses
            // ?. because a Single list may have nothing selected, which stores null.
            switch (p.ListType)
            {
                case MultiItemSelectListViewModel.EnumListType.Prox:
                    SavedSearchData.Proximity = int.Parse(p.SelectableItems.Where(i => i.Selected).SingleOrDefault().Id);
                    break;
                case MultiItemSelectListViewModel.EnumListType.Ind:
                    // Industries store every selected Id, so two checked items give a list of two
                    // Ids.
                    SavedSearchData.Industries = p.SelectableItems.Where(i => i.Selected).Select(x => x.Id).ToList();
                    break;
                case MultiItemSelectListViewModel.EnumListType.Sort:
                    SavedSearchData.Sortby = p.SelectableItems.Where(x => x.Selected).SingleOrDefault().Text;
                    break;
                case MultiItemSelectListViewModel.EnumListType.Posted:
                    SavedSearchData.Posted = p.SelectableItems.Where(x => x.Selected).SingleOrDefault().Id;
                    break;
                case MultiItemSelectListViewModel.EnumListType.JobType:
                    SavedSearchData.JobType = p.SelectableItems.Where(x => x.Selected).SingleOrDefault()?.Id;
                    break;
                case MultiItemSelectListViewModel.EnumListType.Email:
                    SavedSearchData.EmailAlert = int.Parse(p.SelectableItems.Where(x => x.Selected).SingleOrDefault().Id);
                    // An alert of 0 turns EmailAlertActive off, and any other value turns it on.
                    EmailAlertActive = SavedSearchData.EmailAlert == 0 ? false : true;
                    break;
            }
        }

        /// <summary>
        /// Selects every item in the list of the given type. Both Select calls are lazy, so the
        /// ToList calls are what actually run the assignments.
        /// </summary>
        private async Task SelectAll(MultiItemSelectListViewModel.EnumListType type)
        {
            SearchListModel.Select(x =>
            {
                if (x.ListType == type)
                {
                    x.SelectableItems.Select(y =>
                    {
                        y.Selected = true;
                        return x;
                    }).ToList();
                }
                return x;
            }).ToList();

            // The stored industries are recomputed from the industry entry whatever type was
            // passed, so selecting all of another list leaves them unchanged.
            SavedSearchData.Industries = SearchListModel.Where(x => x.ListType == MultiItemSelectListViewModel.EnumListType.Ind).SingleOrDefault().SelectableItems.Where(i =>
                                              i.Selected).Select(x => x.Id).ToList();
        }

        /// <summary>
        /// Works like SelectAll but clears the flags. For the industry list this leaves
        /// SavedSearchData.Industries empty, which SavedSearchToModel sends as an empty market
        /// list.
        /// </summary>
        private async Task ClearAll(MultiItemSelectListViewModel.EnumListType type)
        {
            SearchListModel.Select(x =>
            {
                if (x.ListType == type)
                {
                    x.SelectableItems.Select(y =>
                    {
                        y.Selected = false;
                        return x;
                    }).ToList();
                }
                return x;
            }).ToList();

            SavedSearchData.Industries = SearchListModel.Where(x => x.ListType == MultiItemSelectListViewModel.EnumListType.Ind).SingleOrDefault().SelectableItems.Where(i =>
                                              i.Selected).Select(x => x.Id).ToList();
        }

        /// <summary>
        /// Only passes through to the base class.
        /// </summary>
        public void OnAppearing()
        {
            base.OnAppearing();
        }

        /// <summary>
        /// Builds the request from SavedSearchData and trims the name. It then either queues the
        /// save and leaves the page after a one-second pause, or marks the name as invalid when it
        /// is blank.
        /// </summary>
        async Task OnAddSearch()
        {
            var model = SavedSearchToModel(SavedSearchData);

            // Trimming means that a name made only of spaces counts as empty.
            if (model.SearchName != null)
            {
                model.SearchName = model.SearchName.Trim();
            }

            if (!string.IsNullOrEmpty(model.SearchName))
            {
                AddSavedSearch(model);
                await Task.Delay(1000);
                await Application.Current.MainPage.Navigation.PopAsync();
            }
            else
            {
                // The trimmed, empty or null name is written back to SavedSearchData, and
                // SearchNameValid turns false.
                ShowSNameTxtbox = false;
                SavedSearchData.SearchName = model.SearchName;
                SearchNameValid = false;
            }
        }

        /// <summary>
        /// Clears the free-text fields and every job type and industry flag, but keeps the
        /// proximity, posted, sort and alert choices.
        /// </summary>
        async Task ClearSearch()
        {
            SavedSearchData.Keywords = null;
            SavedSearchData.Location = null;
            SavedSearchData.JobTitle = null;
            foreach (var i in JobTypeItemList)
            {
                if (i.Selected)
                {
                    i.Selected = false;
                }
            }

            foreach (var i in IndustryList)
            {
                if (i.Selected)
                {
                    i.Selected = false;
                }
            }

            // Raises the count notification after the flags have been cleared.
            IndustrySelectCount = "0";
        }

        /// <summary>
        /// Opens the privacy policy page in the system's preferred browser.
        /// </summary>
        async Task PrivacyPolicy()
        {
            var uri = new Uri("https://www.lanvoto.com//PolicyView.aspx?t=pp");
            await Browser.OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
        }

        /// <summary>
        /// Only tries to locate the device when a connection is reported. A result without an error
        /// message fills in the location and shows its text box; otherwise the error is shown in a
        /// popup.
        /// </summary>
        async Task GetUserLocation()
        {
            if (!IsNotConnected)
            {
                var locationResult = await GetLocation();

                if (string.IsNullOrEmpty(locationResult.ErrorMsg))
                {
                    SavedSearchData.Location = locationResult.Location;
                    ShowLocTxtbox = true;
                }
                else
                {
                    PelsaTix.Helpers.Popup.StartPopup(locationResult.ErrorMsg);
                }
            }
            else
            {
                ShowNoInternetPop();
            }
        }

        /// <summary>
        /// Opens the single-list popup for proximity with a required single choice. An empty
        /// result, from cancelling or closing, changes nothing.
        /// </summary>
        async Task ProximityClick()
        {
            List<Models.SelectableItem> returnedOptions = await PopupOptions("Proximity",
                                                                                        new ObservableCollection<Models.SelectableItem>(ProxList),
                                                                                        ItemSelectListViewModel.EnumInputType.SingleRequired);
            if (returnedOptions != null && returnedOptions.Count > 0)
            {
                var proxItem = returnedOptions.Where(x => x.Selected).SingleOrDefault();
                if (proxItem != null)
                {
                    // Here the summary is the item's own text, not the mileProx or milesProx
                    // format that SortOptions uses.
                    ProximityTxt = proxItem.Text;
                    SavedSearchData.Proximity = int.Parse(proxItem.Id);
                }
            }
        }

        async Task PostedClick()
        {
            List<Models.SelectableItem> returnedOptions = await PopupOptions("Date Posted",
                                                                                        new ObservableCollection<Models.SelectableItem>(PostedList),
                                                                                        ItemSelectListViewModel.EnumInputType.SingleRequired);
            if (returnedOptions != null && returnedOptions.Count > 0)
            {
                var postedItem = returnedOptions.Where(x => x.Selected).SingleOrDefault();
                if (postedItem != null)
                {
                    // The posted text here uses the posted_ key, while SortOptions and SetLinkText
                    // use postedCap_.
                    PostedTxt = PelsaTix.Resources.TextResourcing.Mobile.ResourceManager.GetString("posted_" + postedItem.Id);
                    Posted = postedItem.Id;
                    SavedSearchData.Posted = Posted;
                }
            }
        }

        async Task SortbyClick()
        {
            List<Models.SelectableItem> returnedOptions = await PopupOptions("Sort by",
                                                                                        new ObservableCollection<Models.SelectableItem>(SortList),
                                                                                        ItemSelectListViewModel.EnumInputType.SingleRequired);
            if (returnedOptions != null && returnedOptions.Count > 0)
            {
                var sortItem = returnedOptions.Where(x => x.Selected).SingleOrDefault();
                if (sortItem != null)
                {
                    // The sort text is the raw item text, which is also stored as the sort value.
                    SortByTxt = sortItem.Text;
                    SavedSearchData.Sortby = SortByTxt;
                }
            }
        }

        async Task JobTypeClick()
        {
            // The live JobTypeItemList is passed, without the All item that the combined popup
            // adds.
            List<Models.SelectableItem> returnedOptions = await PopupOptions("Job Type",
                                                                                        JobTypeItemList,
                                                                                        ItemSelectListViewModel.EnumInputType.Single);
            if (returnedOptions != null && returnedOptions.Count > 0)
            {
                var postedItem = returnedOptions.Where(x => x.Selected).SingleOrDefault();
                if (postedItem != null)
                {
                    JobTypeTxt = postedItem.Text;
                    SavedSearchData.JobType = postedItem.Id;
                }
                else
                {
                    // When nothing is selected, the text shows Any, but the stored job type keeps
                    // its previous value.
                    JobTypeTxt = "Any";
                }
            }
        }

        async Task IndustryClick()
        {
            // An industry list with nothing selected is shown fully selected, so the popup opens
            // with every item checked. These flags are set on the item objects themselves.
            if (IndustryList.Where(x => x.Selected).Count() == 0)
            {
                IndustryList = IndustryList.Select(x => { x.Selected = true; return x; }).ToList().ToObservableCollection();
            }
            List<Models.SelectableItem> returnedOptions = await PopupOptions("Industries",
                                                                                        IndustryList,
                                                                                        ItemSelectListViewModel.EnumInputType.Multi);
            if (returnedOptions != null && returnedOptions.Count > 0)
            {
                var oL = from i in returnedOptions
                         where i.Selected
                         select i;
                if (oL != null)
                {
                    IndustryList = new ObservableCollection<Models.SelectableItem>(returnedOptions);
                    SavedSearchData.Industries = oL.Where(x => x.Selected).Select(s => s.Id).ToList();
                    // All or none selected shows All; otherwise the count is followed by Selected,
                    // so 4 checked items give "4 Selected".
                    if (oL.Count() == IndustryList.Count || oL.Count() == 0)
                        IndustryTxt = "All";
                    else
                        IndustryTxt = string.Join(", ", IndustryList.Where(x => x.Selected).Count()) + " Selected";
                }
                else
                {
                    IndustryTxt = "All";
                }
            }
        }

        /// <summary>
        /// Stores the tapped alert's Id as the alert value. When the item was not already selected,
        /// it clears the others and selects it; tapping the current choice keeps it, so one alert
        /// stays selected.
        /// </summary>
        public async Task SelectEmailAlert(Models.SelectableItem item)
        {
            SavedSearchData.EmailAlert = int.Parse(item.Id);
            EmailAlertActive = SavedSearchData.EmailAlert == 0 ? false : true;


            // The index is taken before the new collection is built. Items are copied in the same
            // order, so the index points at the tapped item in newSelect too.
            int index = EmailAlertList.IndexOf(item);

            ObservableCollection<Models.SelectableItem> newSelect = new ObservableCollection<Models.SelectableItem>();

            if (!item.Selected)
            {
                foreach (Models.SelectableItem toUnSelect in EmailAlertList)
                {
                    if (toUnSelect.Id != item.Id && toUnSelect.Selected)
                    {
                        toUnSelect.Selected = false;
                    }
                    newSelect.Add(toUnSelect);
                }
                newSelect[index].Selected = !item.Selected;
            }
            else
            {
                newSelect = EmailAlertList;
            }
            
            EmailAlertList = newSelect;
        }

        /// <summary>
        /// The popup gets a copy of the list, but the items are the same objects. Results come back
        /// only on Ok with a list; otherwise an empty list is returned.
        /// </summary>
        private async Task<List<Models.SelectableItem>> PopupOptions(string title, ObservableCollection<Models.SelectableItem> list, ItemSelectListViewModel.EnumInputType type)
        {
            var popup = new Views.ItemSelectListPage(title, list.ToList(), type);

            await PopupNavigation.Instance.PushAsync(popup);

            List<Models.SelectableItem> returnList = new List<Models.SelectableItem>();

            var result = await popup.PopupClosedTask; // await for result
            if (result != null && result.Item1 == ItemSelectListViewModel.EnumOutputType.Ok && result.Item2 != null)
            {
                returnList = result.Item2;
            }

            return returnList;
        }

  
        public SavedSearchItem SavedSearchToModel(Models.SavedSearchModel model)
        {
            // Maps SavedSearchData into the service type. Empty text fields become empty strings,
            // industries are joined with a pipe (["01","13"] gives "01|13"), and a job type of 0
            // or none becomes empty. Latest becomes the EXPLORER_DATE_DESC sort and any other sort
            // value an empty one, the posted value goes into Days, and the country code is read
            // from the cache.
            SavedSearchItem s = new SavedSearchItem()
            {
                SearchName = model.SearchName,
                SearchID = model.Id,
                EmailFrequency = model.EmailAlert,
                Query = new JobSearchQuery()
                {
                    Countries = Barrel.Current.Get<string>(key: "countryCode"),
                    Days = model.Posted,
                    KeywordQuery = string.IsNullOrEmpty(model.Keywords) ? "" : model.Keywords,
                    LocationQuery = string.IsNullOrEmpty(model.Location) ? "" : model.Location,
                    RoleQuery = string.IsNullOrEmpty(model.JobTitle) ? "" : model.JobTitle,
                    MarketList = model.Industries.Count > 0 ? string.Join("|", model.Industries.Select(n => n.ToString()).ToArray()) : "",
                    JobType = string.IsNullOrEmpty(model.JobType) || model.JobType == "0" ? "" : model.JobType,
                    SortOrder = model.Sortby == "Latest" ? "EXPLORER_DATE_DESC" : "",
                    Proximity = model.Proximity
                }
            };

            return s;
        }
        public void AddSavedSearch(SavedSearchItem Model)
        {
            // Everything below runs as one queued action on a background thread, and this method returns
            // as soon as it is queued. The one-second delay in OnAddSearch therefore does not wait
            // for the request to finish.
            Task.Run(() =>
            {
                string resString = null;

                // Credentials come from preferences and default to empty strings.
                string sessionID = Preferences.Get("sessionID", string.Empty);
                string clientID = Preferences.Get("clientID", string.Empty);
                string authToken = Preferences.Get("authToken", string.Empty);

                //apply SHA256 to sessionid 
                //get results as binary and encode to base64
                string authHeader = null;
                // The salt has as many random bytes as the session id has characters, and it is
                // Base64-encoded and uppercased.
                byte[] saltBytes = new byte[sessionID.Length];
                (new RNGCryptoServiceProvider()).GetBytes(saltBytes);
                var salt = Convert.ToBase64String(saltBytes).ToUpper();
                using (SHA256Managed sha256 = new SHA256Managed())
                {
                    string stringToHash = sessionID + salt;
                    // The header is the Base64 SHA-256 hash of the session id plus salt, with the
                    // salt appended. The value sent is that header, a colon, and the auth token.
                    authHeader = Convert.ToBase64String(sha256.ComputeHash(System.Text.Encoding.Default.GetBytes(stringToHash))) + salt;
                }
                string authValue = string.Format("{0}:{1}", authHeader, authToken);

                string uriString = "https://www.lanvoto.com/services/SavedSearchService.svc/Add";

                string requestBody = null;
                using (MemoryStream memStream = new MemoryStream())
                {
                    // The item is serialized once as XML with DataContractSerializer, and the same
                    // text is written for each attempt.
                    new DataContractSerializer(typeof(SavedSearchItem)).WriteObject(memStream, Model);
                    // Rewinds the stream so the reader starts at the beginning of what was just
                    // written.
                    memStream.Seek(0, SeekOrigin.Begin);
                    using (StreamReader streamReader = new StreamReader(memStream))
                    {
                        requestBody = streamReader.ReadToEnd();
                    }
                }

                try
                {
                    //retry three times
                    for (int attempt = 0; resString == null && attempt < 3; ++attempt)
                    {
                        // A new request is created on each pass, since a request object cannot be
                        // sent twice. The loop ends after three attempts or at the first non-null
                        // response.
                        HttpWebRequest req = (HttpWebRequest)WebRequest.Create(uriString);

                        req.Method = "POST";
                        // The body is sent as text/xml, which matches the serializer output.
                        req.ContentType = "text/xml";
                        req.Headers.Add("x-jsclient", clientID);
                        req.Headers.Add("x-jsauth", authValue);


                        // Each attempt can wait up to 30 seconds.
                        req.Timeout = 30000;

                        using (StreamWriter writer = new StreamWriter(req.GetRequestStream()))
                        {
                            writer.Write(requestBody);
                        }

                        // A WebException thrown during an attempt leaves the loop at once and goes
                        // to the catch below without a retry.
                        resString = SendRequest(req);
                    }
                    // Neither a refusal nor a failed request saved the search, so the user is told.
                    if (resString == null)
                    {
                        PelsaTix.Helpers.Popup.StartPopup("Failed to save the search");
                        return;
                    }

                    // The response is the XML form of a serialized string; reading it back yields
                    // the string that is passed to EmailAlert as its id.
                    using (MemoryStream readStream = new MemoryStream(new UTF8Encoding().GetBytes(resString)))
                    {
                        resString = (string)new DataContractSerializer(typeof(string)).ReadObject(readStream);
                    }

                    // The alert frequency is read from SavedSearchData when the background task
                    // reaches this point. 100 sends instant, 1 sends daily, and other non-zero
                    // values send neither; the count is always 50.
                    if (SavedSearchData.EmailAlert != 0 && !string.IsNullOrEmpty(resString))
                    {
                        EmailAlert(resString,
                            SavedSearchData.EmailAlert == 100 ? true : false,
                            SavedSearchData.EmailAlert == 1 ? true : false,
                            50);
                    }
                }
                catch (WebException e)
                {
                    // Shows the same failure popup as when the retries are used up.
                    PelsaTix.Helpers.Popup.StartPopup("Failed to save the search");
                }
            });
        }

        /// <summary>
        /// Registers an alert for a saved search by id with a GET request after a 300 ms pause. It
        /// is async void, so AddSavedSearch does not wait for it, and the response is not
        /// inspected.
        /// </summary>
        public async void EmailAlert(string id, bool instant, bool daily, int count)
        {
            await Task.Delay(300);

            // Configuration.
            string sessionID = Preferences.Get("sessionID", string.Empty);
            string clientID = Preferences.Get("clientID", string.Empty);
            string authToken = Preferences.Get("authToken", string.Empty);

            //apply SHA256 to sessionid 
            //get results as binary and encode to base64
            string authHeader = null;
            // The auth header is built the same way as in AddSavedSearch, with a fresh random
            // salt.
            byte[] saltBytes = new byte[sessionID.Length];
            (new RNGCryptoServiceProvider()).GetBytes(saltBytes);
            var salt = Convert.ToBase64String(saltBytes).ToUpper();
            using (SHA256Managed sha256 = new SHA256Managed())
            {
                string stringToHash = sessionID + salt;
                authHeader = Convert.ToBase64String(sha256.ComputeHash(System.Text.Encoding.Default.GetBytes(stringToHash))) + salt;
            }
            string authValue = string.Format("{0}:{1}", authHeader, authToken);


            string resString = null;


            // Flags are written with bool.ToString, so id abc with instant gives
            // ?id=abc&instant=True&daily=False&count=50.
            string uriString = "https://www.lanvoto.com/services/SavedSearchService.svc/Alert" +
                                "?id=" + id + "&instant=" + instant.ToString() + "&daily=" + daily.ToString() +
                                "&count=" + count.ToString();

            // Retries up to three times while SendRequest returns null, and a WebException ends
            // the attempts.
            try
            {
                //retry three times
                for (int attempt = 0; resString == null && attempt < 3; ++attempt)
                {
                    HttpWebRequest req = (HttpWebRequest)WebRequest.Create(uriString);

                    req.Method = "GET";
                    req.ContentType = "text/xml";
                    req.Headers.Add("x-jsclient", clientID);
                    req.Headers.Add("x-jsauth", authValue);

                    req.Timeout = 30000;

                    resString = SendRequest(req);
                }
            }
            catch (WebException e)
            {
                // A failure only writes an empty line to the console, and the user is not told.
                Console.WriteLine("");
            }
        }
    }
}
