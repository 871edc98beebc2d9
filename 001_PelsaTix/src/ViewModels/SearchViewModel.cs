/*
 * Backs a refine-search screen. The constructor copies the incoming filters into its own
 * SearchModel. GetLists then loads industries and job types from the cached "DataList" entry and
 * builds the proximity, posted and sort choices, and SetSelected marks the current filters and
 * builds the five SearchOptions labels. Tapping an option opens a popup built from the same lists,
 * and SortOptions writes the popup's choices back into Search and the matching label; ItemSelect
 * does the same for each tap inside the open list. The item objects are shared between the
 * category lists, SearchListModel and the lists handed to the popup, so marking an item through
 * one marks it everywhere. OnSearch caches Search and pops the page, and Clear restores default
 * filters.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using com.LanvoTo.MobileAppService;
using PelsaTix.Models;
using PelsaTix.Resources;
using TextResourcing = PelsaTix.Resources.TextResourcing;
using PelsaTix.Views;
using PelsaTix.Views.Help;
using MvvmHelpers;
using MvvmHelpers.Commands;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace PelsaTix.ViewModels
{
    /// <summary>
    /// Holds two views of the same selectable items: the per-category lists (IndustryList,
    /// JobTypeItemList, ProxList, PostedList, SortList) and SearchListModel, whose lists are copies
    /// holding the same item objects, so a Selected change made through one is seen through the
    /// other.
    /// </summary>
    public class SearchViewModel : ViewModelBase
    {

        private string _industrySelectCount;
        public ObservableCollection<SearchSalary> SalaryFromList { get; set; }
        public ObservableCollection<SearchSalary> SalaryToList { get; set; }

        /// <summary>
        /// The getter counts the selected items in IndustryList on every read and returns the
        /// number as text, e.g. 3 selected items give "3".
        /// </summary>
        public string IndustrySelectCount
        {
            get
            {
                return IndustryList.Where(x => x.Selected).Count().ToString();
            }
            set
            {
                _industrySelectCount = value;
                OnPropertyChanged("IndustrySelectCount");
            }
        }

        private bool _showKwdTxtbox;
        /// <summary>
        /// Set true by SetSelected when the incoming search has keywords and false by Clear;
        /// ShowJTitleTxtbox and ShowLocTxtbox follow the same rule for job title and location, and
        /// GetUserLocation also sets ShowLocTxtbox.
        /// </summary>
        public bool ShowKwdTxtbox
        {
            get { return _showKwdTxtbox; }
            set
            {
                _showKwdTxtbox = value;
                OnPropertyChanged("ShowKwdTxtbox");
            }
        }

        private bool _showJTitleTxtbox;
        public bool ShowJTitleTxtbox
        {
            get { return _showJTitleTxtbox; }
            set
            {
                _showJTitleTxtbox = value;
                OnPropertyChanged("ShowJTitleTxtbox");
            }
        }
        private bool _showLocTxtbox;
        public bool ShowLocTxtbox
        {
            get { return _showLocTxtbox; }
            set
            {
                _showLocTxtbox = value;
                OnPropertyChanged("ShowLocTxtbox");
            }
        }
        private string _salaryFromTxt;
        public string SalaryFromTxt
        {
            get { return _salaryFromTxt; }
            set
            {
                _salaryFromTxt = value;
                OnPropertyChanged("SalaryFromTxt");
            }
        }

        private string _salaryToTxt;
        public string SalaryToTxt
        {
            get { return _salaryToTxt; }
            set
            {
                _salaryToTxt = value;
                OnPropertyChanged("SalaryToTxt");
            }
        }
        private string _countryTxt;
        /// <summary>
        /// Written only by setCountryTxt, as "Searching " followed by the shortened country name.
        /// </summary>
        public string CountryTxt
        {
            get { return _countryTxt; }
            set
            {
                _countryTxt = value;
                OnPropertyChanged("CountryTxt");
            }
        }




        /// <summary>
        /// Commands and empty lists must be created before GetLists, which adds to IndustryList and
        /// JobTypeItemList, and GetLists must run before SetSelected, which reads SearchListModel.
        /// model must not be null, and neither may its Industries, because SetSelected reads
        /// Search.Industries.Count.
        /// </summary>
        public SearchViewModel(SearchModel model)
        {
            Title = "Refine Search";

            SearchCommand = new AsyncCommand(OnSearch);

            // Search is a new SearchModel with the eight filter fields copied from model, so
            // assigning Search's fields later does not change model's fields.
            Search = new SearchModel()
            {
                Keywords = model.Keywords,
                Location = model.Location,
                JobTitle = model.JobTitle,
                JobType = model.JobType,
                Industries = model.Industries,
                Proximity = model.Proximity,
                Posted = model.Posted,
                Sortby = model.Sortby
            };
            // These collections start empty; GetLists fills IndustryList and JobTypeItemList and
            // replaces ProxList, PostedList and SortList with built lists.
            IndustryList = new ObservableCollection<SelectableItem>();
            JobTypeItemList = new ObservableCollection<SelectableItem>();
            ProxList = new List<SelectableItem>();
            PostedList = new List<SelectableItem>();
            SortList = new List<SelectableItem>();
            ClearSearchCommand = new AsyncCommand(ClearSearch);
            SearchOptionTapped = new AsyncCommand<SelectableItem>(SearchOptionClick);
            SalaryToList = new ObservableCollection<SearchSalary>();
            SalaryFromList = new ObservableCollection<SearchSalary>();
            GetLocationCommand = new AsyncCommand(GetUserLocation);
            SelectAllCommand = new AsyncCommand<MultiItemSelectListViewModel.EnumListType>(SelectAll);
            ClearAllCommand = new AsyncCommand<MultiItemSelectListViewModel.EnumListType>(ClearAll);
            SelectCommand = new AsyncCommand<SelectableItem>(ItemSelect);
            ChangeCountryCommand = new AsyncCommand(ChangeCountry);

            GetLists();
            SetSelected();

        }

        /// <summary>
        /// i is one of the SearchOptions rows, whose Id is a list type name such as "Prox", so
        /// PopupOptions can flag that list as the one to open. A popup that is not closed with Ok
        /// returns an empty list, and SortOptions then changes nothing.
        /// </summary>
        private async Task SearchOptionClick(SelectableItem i)
        {
            var results = await PopupOptions(i.Id);
            SortOptions(results);
        }

        //Returns the results from the popup search options
        private async Task<List<SearchListModel>> PopupOptions(string toSelect)
        {
            List<SearchListModel> options = new List<SearchListModel>();

            // The job type list gets a leading "All" item with Id "0", selected only when no job
            // type is selected; SortOptions treats Id "0" or no selection as every job type. The
            // insert is made on a copy, so JobTypeItemList itself never holds this item.
            var jbt = JobTypeItemList.ToList();
            jbt.Insert(0, new SelectableItem("0", "All", JobTypeItemList.Where(x => x.Selected).Count() > 0 ? false : true));

            // Each list is a copy holding the same item objects, so the popup can change Selected
            // on them directly. The fourth argument is true only for the list whose name matches
            // toSelect, e.g. "Ind" flags Industries and "Posted" flags Posted.
            options.Add(new SearchListModel(ProxList.ToList(), "Proximity", MultiItemSelectListViewModel.EnumInputType.SingleRequired, toSelect == "Prox", MultiItemSelectListViewModel.EnumListType.Prox));
            options.Add(new SearchListModel(jbt.ToList(), "Job Type", MultiItemSelectListViewModel.EnumInputType.Single, toSelect == "JobType", MultiItemSelectListViewModel.EnumListType.JobType));
            options.Add(new SearchListModel(IndustryList.ToList(), "Industries", MultiItemSelectListViewModel.EnumInputType.Multi, toSelect == "Ind", MultiItemSelectListViewModel.EnumListType.Ind));
            options.Add(new SearchListModel(PostedList.ToList(), "Posted", MultiItemSelectListViewModel.EnumInputType.SingleRequired, toSelect == "Posted", MultiItemSelectListViewModel.EnumListType.Posted));
            options.Add(new SearchListModel(SortList.ToList(), "Sort By", MultiItemSelectListViewModel.EnumInputType.SingleRequired, toSelect == "Sort", MultiItemSelectListViewModel.EnumListType.Sort));



            var popup =  new MultiItemSelectListPage(options);
            var animation = new ScaleAnimation
            {
                PositionIn = MoveAnimationOptions.Bottom,
                PositionOut = MoveAnimationOptions.Bottom,
                DurationIn = 400,
                DurationOut = 300
            };
            popup.Animation = animation;

            await PopupNavigation.Instance.PushAsync(popup);

            // This will wait until the popup closes
            var returnList = new List<SearchListModel>();
            // PopupClosedTask completes when the popup closes, and its pair holds the output type
            // and the edited lists. Only an Ok result with a non-null list is passed on, so any
            // other close returns the empty list created above.
            var result = await popup.PopupClosedTask;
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


        //Sorts the options based on the popup passback list
        public void SortOptions(List<SearchListModel> ops)
        {

            // Each returned list is handled by its ListType, and a list that is null or empty
            // leaves its filter and label alone. After updating Search, each branch rewrites the
            // Text of the SearchOptions row whose Id is the ListType name, so SetSelected must
            // have built those rows first.
            foreach (var list in ops)
            {
                if (list.ListType == MultiItemSelectListViewModel.EnumListType.Prox)
                {
                    if (list.SelectableItems != null && list.SelectableItems.Count > 0)
                    {
                        // SingleOrDefault gives null when nothing is selected, which skips the
                        // update, and throws if more than one item is selected, so this list must
                        // come back with at most one choice. Id "1" uses the singular mileProx;
                        // e.g. "25" uses milesProx and sets Search.Proximity to 25.
                        var item = list.SelectableItems.Where(x => x.Selected).SingleOrDefault();
                        if (item != null)
                        {
                            if (item.Id == "1")
                            {
                                ProximityTxt = string.Format(TextResourcing.Mobile.mileProx, item.Id.ToString());
                            }
                            else
                            {
                                ProximityTxt = string.Format(TextResourcing.Mobile.milesProx, item.Id.ToString());
                            }
                                
                            // int.Parse needs a whole number; these Ids come from SetProxToSelect,
                            // which formats the numbers from FillProximity.
                            Search.Proximity = int.Parse(item.Id);
                            SearchOptions.Where(x => x.Id == list.ListType.ToString()).SingleOrDefault().Text = ProximityTxt;
                        }
                    }
                }
                if (list.ListType == MultiItemSelectListViewModel.EnumListType.Sort)
                {
                    if (list.SelectableItems != null && list.SelectableItems.Count > 0)
                    {
                        var item = list.SelectableItems.Where(x => x.Selected).SingleOrDefault();
                        if (item != null)
                        {
                            // Sort items carry the same string as Id and Text, and Search.Sortby
                            // keeps the Text, which SetSelected later matches on Text.
                            Search.Sortby = item.Text;
                            SortByTxt = string.Format(TextResourcing.Mobile.sortByFormat, item.Text);
                            SearchOptions.Where(x => x.Id == list.ListType.ToString()).SingleOrDefault().Text = SortByTxt;
                        }
                    }
                }
                if (list.ListType == MultiItemSelectListViewModel.EnumListType.Posted)
                {
                    if (list.SelectableItems != null && list.SelectableItems.Count > 0)
                    {
                        var item = list.SelectableItems.Where(x => x.Selected).SingleOrDefault();
                        if (item != null)
                        {
                            // The label comes from the resource named "postedCap_" plus the item
                            // Id, while Search.Posted keeps the Id itself; SetLinkText builds the
                            // same label from Search.Posted.
                            PostedTxt = string.Format(TextResourcing.Mobile.postedFormat, TextResourcing.Mobile.ResourceManager.GetString("postedCap_"+item.Id));
                            Search.Posted = item.Id;
                            SearchOptions.Where(x => x.Id == list.ListType.ToString()).SingleOrDefault().Text = PostedTxt;
                        }
                    }
                }
                if (list.ListType == MultiItemSelectListViewModel.EnumListType.JobType)
                {
                    if (list.SelectableItems != null && list.SelectableItems.Count > 0)
                    {
                        var item = list.SelectableItems.Where(x => x.Selected).SingleOrDefault();
                        // Both no selection and the added "All" item (Id "0") mean every job type:
                        // the label becomes allJobTypes and Search.JobType null. Otherwise the
                        // label is the resource "jobtype_" plus the lower-cased Id. This branch
                        // writes the row label even when nothing is selected.
                        if (item != null && item.Id != "0")
                        {
                            JobTypeTxt = TextResourcing.Mobile.ResourceManager.GetString("jobtype_" + item.Id.ToLower());
                            Search.JobType = item.Id;
                        }
                        else
                        {
                            JobTypeTxt = TextResourcing.Mobile.allJobTypes;
                            Search.JobType = null;
                        }
                        SearchOptions.Where(x => x.Id == list.ListType.ToString()).SingleOrDefault().Text = JobTypeTxt;
                    }
                }
                if (list.ListType == MultiItemSelectListViewModel.EnumListType.Ind)
                {
                    if (list.SelectableItems != null && list.SelectableItems.Count > 0)
                    {
                        // items is a deferred query over the popup's list, so each Count() below
                        // counts the Selected flags again.
                        var items = list.SelectableItems.Where(x => x.Selected);
                        if (items != null)
                        {
                            // IndustryList is replaced by the popup's list, so the next popup and
                            // IndustrySelectCount start from these choices; Search.Industries gets
                            // the Ids of the selected items.
                            IndustryList = new ObservableCollection<SelectableItem>(list.SelectableItems);
                            Search.Industries = items.Where(x => x.Selected).Select(s => s.Id).ToList();
                            // When every industry is selected or none is, the label reads all
                            // industries, and one reads oneIndustry. Any other case shows the count, e.g. 3 of 10 selected
                            // gives someIndustries with 3.
                            if (items.Count() == IndustryList.Count || items.Count() == 0)
                            {
                                IndustryTxt = TextResourcing.Mobile.allIndustries;
                            }
                            else if (items.Count() == 1)
                            {
                                IndustryTxt = TextResourcing.Mobile.oneIndustry;
                            }
                            else
                            {
                                IndustryTxt = string.Format(TextResourcing.Mobile.someIndustries, IndustryList.Where(x => x.Selected).Count());
                            }
                                
                        }
                        else
                        {
                            IndustryTxt = TextResourcing.Mobile.allIndustries;
                        }
                        // The row is updated on every path through this branch, so it shows all
                        // industries when nothing is selected.
                        SearchOptions.Where(x => x.Id == list.ListType.ToString()).SingleOrDefault().Text = IndustryTxt;
                    }
                }
            }
        }

        /// <summary>
        /// The filters edited on this page; OnSearch caches this object under "filterSearch".
        /// </summary>
        public SearchModel Search { get; set; }
        public ObservableCollection<SelectableItem> IndustryList { get; set; }
        public ObservableCollection<SelectableItem> JobTypeItemList { get; set; }
        public List<SelectableItem> ProxList { get; set; }
        public List<SelectableItem> PostedList { get; set; }
        public List<SelectableItem> SortList { get; set; }
        

        /// <summary>
        /// When the "DataList" cache entry is blank, GetSearchParams is called and the entry is
        /// read again, so it must leave a value there for DeserializeDataList. The config it
        /// returns must not be null, because its Industries and JobTypes are enumerated.
        /// </summary>
        public void GetLists()
        {
            string from = MonkeyCache.FileStore.Barrel.Current.Get<string>("DataList");
            ConfigData config = null;

            if (string.IsNullOrWhiteSpace(from) == true)
            {
                GetSearchParams();
                config = DeserializeDataList(MonkeyCache.FileStore.Barrel.Current.Get<string>("DataList"));
            }
            else
            {
                config = DeserializeDataList(from);
            }
                


            foreach (var industry in config.Industries)
            {
                IndustryList.Add(new SelectableItem(industry));
            }
            // Sorting by Text builds a new collection from the items just added, e.g. items added
            // as C, A, B end up as A, B, C; job types below keep the order the config gives them.
            IndustryList = new ObservableCollection<SelectableItem>(IndustryList.OrderBy(i => i.Text).ToList());
            foreach (var type in config.JobTypes)
            {
                JobTypeItemList.Add(new SelectableItem(type));
            }


            // These builders return fresh items, with Posted "7" and Sort "Best Match" preselected
            // and no proximity selected; SetSelected later resets the marks from Search.
            ProxList = SetProxToSelect();
            PostedList = SetPostedToSelect();
            SortList = SetSortByToSelect();

            // SearchListModel mirrors the five popup lists with every list flagged false.
            // SetSelected, ItemSelect, SelectAll and ClearAll read these lists, and each holds the
            // same item objects as the lists above.
            SearchListModel = new List<SearchListModel>();

            List<SelectableItem> jbt = JobTypeItemList.ToList();
            // "All" is selected unless some job type item is already marked; SetSelected changes
            // it only when Search.JobType has a value.
            jbt.Insert(0, new SelectableItem("0", "All", JobTypeItemList.Where(x => x.Selected).Count() > 0 ? false : true));
            SearchListModel.Add(new SearchListModel(ProxList.ToList(), "Proximity", MultiItemSelectListViewModel.EnumInputType.SingleRequired, false, MultiItemSelectListViewModel.EnumListType.Prox));
            SearchListModel.Add(new SearchListModel(jbt.ToList(), "Job Type", MultiItemSelectListViewModel.EnumInputType.Single, false, MultiItemSelectListViewModel.EnumListType.JobType));
            SearchListModel.Add(new SearchListModel(IndustryList.ToList(), "Industries", MultiItemSelectListViewModel.EnumInputType.Multi, false, MultiItemSelectListViewModel.EnumListType.Ind));
            SearchListModel.Add(new SearchListModel(PostedList.ToList(), "Posted", MultiItemSelectListViewModel.EnumInputType.SingleRequired, false, MultiItemSelectListViewModel.EnumListType.Posted));
            SearchListModel.Add(new SearchListModel(SortList.ToList(), "Sort By", MultiItemSelectListViewModel.EnumInputType.SingleRequired, false, MultiItemSelectListViewModel.EnumListType.Sort));

            
        }
        private string _industryTxt;
        public string IndustryTxt
        {
            get { return _industryTxt; }
            set
            {
                _industryTxt = value;
                OnPropertyChanged("IndustryTxt");
            }
        }
        private string _postedTxt;
        public string PostedTxt
        {
            get { return _postedTxt; }
            set
            {
                _postedTxt = value;
                OnPropertyChanged("PostedTxt");
            }
        }

        private string _posted;
        /// <summary>
        /// Posted is set only by Clear, to "7"; the labels and the cached search read Search.Posted
        /// instead.
        /// </summary>
        public string Posted
        {
            get { return _posted; }
            set
            {
                _posted = value;
                OnPropertyChanged("Posted");
            }
        }
        private string _sortByTxt;
        public string SortByTxt
        {
            get { return _sortByTxt; }
            set
            {
                _sortByTxt = value;
                OnPropertyChanged("SortByTxt");
            }
        }
        /// <summary>
        /// These three are set only by Clear, which also uses Proximity for its label; the label
        /// and popup code elsewhere in this class reads Search.JobType, Search.Industries and
        /// Search.Proximity.
        /// </summary>
        public string JobType { get; set; }
        public List<string> Industries { get; set; }
        public int Proximity { get; set; }
        private string _proximityTxt;
        public string ProximityTxt
        {
            get { return _proximityTxt; }
            set
            {
                _proximityTxt = value;
                OnPropertyChanged("ProximityTxt");
            }
        }

        private string _jobTypeTxt;
        public string JobTypeTxt
        {
            get { return _jobTypeTxt; }
            set
            {
                _jobTypeTxt = value;
                OnPropertyChanged("JobTypeTxt");
            }
        }

        /// <summary>
        /// Rebuilds every label from Search, e.g. Proximity 1 gives mileProx with "1" and 10 gives
        /// milesProx with "10". Search.Industries must not be null. Its count picks the industry
        /// label, but the "some" label shows the number of selected IndustryList items, which
        /// SetSelected has already marked from Search.Industries through the shared objects.
        /// </summary>
        public void SetLinkText()
        {
            if ((Search.JobType != null) && (Search.JobType != "0"))
            {
                JobTypeTxt = TextResourcing.Mobile.ResourceManager.GetString("jobtype_" + Search.JobType.ToLower());
            }
            else
            {
                JobTypeTxt = TextResourcing.Mobile.allJobTypes;
            }
                

            if (Search.Proximity == 1)
            {
                ProximityTxt = string.Format(TextResourcing.Mobile.mileProx, Search.Proximity.ToString());
            }
            else
            {
                ProximityTxt = string.Format(TextResourcing.Mobile.milesProx, Search.Proximity.ToString());
            }
                
            if (Search.Industries.Count() == IndustryList.Count() || Search.Industries.Count() == 0)
            {
                IndustryTxt = TextResourcing.Mobile.allIndustries;
            }
            else
            {
                if (Search.Industries.Count() == 1)
                {
                    IndustryTxt = TextResourcing.Mobile.oneIndustry;
                }
                else
                {
                    IndustryTxt = string.Format(TextResourcing.Mobile.someIndustries, IndustryList.Where(x => x.Selected).Count());
                }
            }

            SortByTxt = string.Format(TextResourcing.Mobile.sortByFormat, Search.Sortby);
            PostedTxt = string.Format(TextResourcing.Mobile.postedFormat, TextResourcing.Mobile.ResourceManager.GetString("postedCap_" + Search.Posted));

        }

        public AsyncCommand SearchCommand { get; }
        public AsyncCommand ClearSearchCommand { get; }
        public AsyncCommand GetLocationCommand { get; }
        public AsyncCommand JobTypeCommand { get; }
        public AsyncCommand IndustryCommand { get; }
        public AsyncCommand ProximityCommand { get; }
        public AsyncCommand PostedCommand { get; }
        public AsyncCommand SortbyCommand { get; }

        /// <summary>
        /// SelectAllCommand and ClearAllCommand take the list type whose items are all marked or
        /// all unmarked.
        /// </summary>
        public AsyncCommand<MultiItemSelectListViewModel.EnumListType> SelectAllCommand { get; }
        public AsyncCommand<MultiItemSelectListViewModel.EnumListType> ClearAllCommand { get; }
        /// <summary>
        /// Receives a SearchOptions row and runs SearchOptionClick; SelectCommand runs ItemSelect
        /// on an item of the open list.
        /// </summary>
        public AsyncCommand<SelectableItem> SearchOptionTapped { get; }

        public AsyncCommand ChangeCountryCommand { get; }

        /// <summary>
        /// One row per popup list in the order Prox, JobType, Ind, Posted, Sort, with the list type
        /// name as Id and the current label as Text. SetSelected and Clear rebuild it, and
        /// SortOptions edits Text in place.
        /// </summary>
        private ObservableCollection<SelectableItem> _searchOptions = new ObservableCollection<SelectableItem>();
        public ObservableCollection<SelectableItem> SearchOptions
        {
            get { return _searchOptions; }
            set
            {
                _searchOptions = value;
                OnPropertyChanged("SearchOptions");
            }
        }

        public List<SearchListModel> SearchListModel
        {
            get { return _searchListModel; }
            set
            {
                _searchListModel = value;
                OnPropertyChanged("SearchListModel");
            }
        }

        public AsyncCommand<SelectableItem> SelectCommand { get; }

        private bool _loading;
        private List<SearchListModel> _searchListModel;

        /// <summary>
        /// Notifies through RaisePropertyChanged, which invokes the PropertyChanged event declared
        /// below, rather than through OnPropertyChanged like the other properties.
        /// </summary>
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

        public event PropertyChangedEventHandler PropertyChanged;
        public void RaisePropertyChanged(string propertyName)
        {
            // Copying the delegate to a local means the null check and the call use the same
            // handler, even if a subscriber is removed in between.
            PropertyChangedEventHandler handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Reads "countryName" from the cache and shortens three spellings, e.g. "United States of
        /// America" gives "Searching USA"; any other value, including null, is used as it stands.
        /// </summary>
        public void setCountryTxt()
        {
            string val = MonkeyCache.FileStore.Barrel.Current.Get<string>("countryName");
            string cname = "";
            switch (val)
            {
                case "United Kingdom":
                    cname = "UK";
                    break;
                case "United States":
                    cname = "USA";
                    break;
                case "United States of America":
                    cname = "USA";
                    break;
                default:
                    cname = val;
                    break;
            }
            CountryTxt = "Searching " + cname;
        }
        /// <summary>
        /// FillProximity's values become items whose Id is the number as text, e.g. 5 gives Id "5".
        /// The value 1 takes the "proxMile" resource and all other values take "proxMiles", and no
        /// item starts selected.
        /// </summary>
        private List<SelectableItem> SetProxToSelect()
        {
            var prox = FillProximity();
            List<SelectableItem> retProx = new List<SelectableItem>();
            foreach (var p in prox)
            {
                retProx.Add(new SelectableItem { Id = p.ToString(), Text = p == 1 ? string.Format(TextResourcing.Mobile.ResourceManager.GetString("proxMile"), p.ToString()) : string.Format(TextResourcing.Mobile.ResourceManager.GetString("proxMiles"), p.ToString()), Selected = false });
            }
            return retProx;
        }
        private List<SelectableItem> SetPostedToSelect()
        {
            var posted = FillPosted();
            List<SelectableItem> retPosted = new List<SelectableItem>();
            foreach (var p in posted)
            {
                retPosted.Add(new SelectableItem { Id = p, Text = TextResourcing.Mobile.ResourceManager.GetString("posted_" + p), Selected = false });
            }
            // The side-effecting Select only runs because ToList enumerates it; it marks the item
            // with Id "7" and returns the same objects in a new list.
            retPosted = retPosted.Select(x =>
            {
                if (x.Id == "7")
                {
                    x.Selected = true;
                }
                return x;
            }).ToList();

            return retPosted;
        }
        private List<SelectableItem> SetSortByToSelect()
        {
            var sort = FillSortby();
            List<SelectableItem> retSort = new List<SelectableItem>();
            foreach (var s in sort)
            {
                // Id and Text are both the sort name, so Search.Sortby can be matched on Text and
                // the "Best Match" check below works on Text.
                retSort.Add(new SelectableItem { Id = s, Text = s, Selected = false });
            }
            retSort = retSort.Select(x =>
            {
                if (x.Text == "Best Match")
                {
                    x.Selected = true;
                }
                return x;
            }).ToList();

            return retSort;
        }
        /// <summary>
        /// Needs SearchListModel from GetLists, because each category lookup reads SelectableItems
        /// from a SingleOrDefault result, and it needs Search.Industries to be non-null. Industry
        /// Ids missing from the list are ignored; a matching Id marks its item, and marks that are
        /// already set stay set.
        /// </summary>
        public void SetSelected()
        {
            if (!string.IsNullOrEmpty(Search.Keywords))
            {
                ShowKwdTxtbox = true;
            }
                
            if (!string.IsNullOrEmpty(Search.JobTitle))
            {
                ShowJTitleTxtbox = true;
            }
                
            if (!string.IsNullOrEmpty(Search.Location))
            {
                ShowLocTxtbox = true;
            }
                

            if (Search.Industries.Count > 0)
            {
                foreach (string i in Search.Industries)
                {
                    foreach (var k in SearchListModel.Where(x => x.ListType == MultiItemSelectListViewModel.EnumListType.Ind).SingleOrDefault().SelectableItems)
                    {
                        if (i == k.Id)
                        {
                            k.Selected = true;
                        }

                    }
                }
            }
            // Job type marks are rewritten only when Search.JobType has a value. The matching Id,
            // which can be the "0" of the "All" item, is selected and every other item is cleared,
            // including "All". With no job type, the marks from GetLists stay.
            if (!string.IsNullOrEmpty(Search.JobType))
            {
                foreach (var jt in SearchListModel.Where(x => x.ListType == MultiItemSelectListViewModel.EnumListType.JobType).SingleOrDefault().SelectableItems)
                {
                    if (Search.JobType == jt.Id)
                    {
                        jt.Selected = true;
                    }
                    else
                    {
                        jt.Selected = false;
                    }
                        
                }
            }


            // ProxList, PostedList and SortList become new lists of SearchListModel's own item
            // objects, with each item equal to Search's value marked and every other cleared, e.g.
            // Proximity 25 marks Id "25". If nothing matches, no item is marked.
            ProxList = SearchListModel.Where(x => x.ListType == MultiItemSelectListViewModel.EnumListType.Prox).SingleOrDefault().SelectableItems.Select(x =>
            {
                if (x.Id == Search.Proximity.ToString())
                {
                    x.Selected = true;
                }
                else
                {
                    x.Selected = false;
                }
                return x;
            }).ToList();

            PostedList = SearchListModel.Where(x => x.ListType == MultiItemSelectListViewModel.EnumListType.Posted).SingleOrDefault().SelectableItems.Select(x =>
            {
                if (x.Id == Search.Posted)
                {
                    x.Selected = true;
                }
                else
                {
                    x.Selected = false;
                }
                return x;
            }).ToList();

            SortList = SearchListModel.Where(x => x.ListType == MultiItemSelectListViewModel.EnumListType.Sort).SingleOrDefault().SelectableItems.Select(x =>
            {
                if (x.Text == Search.Sortby)
                {
                    x.Selected = true;
                }
                else
                {
                    x.Selected = false;
                }
                return x;
            }).ToList();

            // Labels are computed after the marks above because the industry label counts selected
            // IndustryList items; the SearchOptions rows then take those labels.
            SetLinkText();

            SearchOptions.Clear();
            SearchOptions.Add(new SelectableItem(MultiItemSelectListViewModel.EnumListType.Prox.ToString(), ProximityTxt, false));
            SearchOptions.Add(new SelectableItem(MultiItemSelectListViewModel.EnumListType.JobType.ToString(), JobTypeTxt, false));
            SearchOptions.Add(new SelectableItem(MultiItemSelectListViewModel.EnumListType.Ind.ToString(), IndustryTxt, false));
            SearchOptions.Add(new SelectableItem(MultiItemSelectListViewModel.EnumListType.Posted.ToString(), PostedTxt, false));
            SearchOptions.Add(new SelectableItem(MultiItemSelectListViewModel.EnumListType.Sort.ToString(), SortByTxt, false));

            setCountryTxt();
        }
        /// <summary>
        /// Refreshes the country label, so a country chosen on the page that ChangeCountry pushes
        /// shows when this runs again.
        /// </summary>
        public void OnAppearing()
        {
            base.OnAppearing();
            setCountryTxt();
        }
        public void OnDisappearing()
        {

        }

        /// <summary>
        /// Stores a flag under "HasSearchedRecent" and the edited Search under "filterSearch", both
        /// with a zero TimeSpan expiry, then pops this page.
        /// </summary>
        async Task OnSearch()
        {
            MonkeyCache.FileStore.Barrel.Current.Add<bool>("HasSearchedRecent", true, TimeSpan.Zero);
            MonkeyCache.FileStore.Barrel.Current.Add<SearchModel>("filterSearch", Search, TimeSpan.Zero);
            await Application.Current.MainPage.Navigation.PopAsync();


        }
        /// <summary>
        /// Resets this page through Clear and then empties the "RecentSearch" cache entry; with no
        /// await inside, it completes synchronously.
        /// </summary>
        async Task ClearSearch()
        {
            Clear();
            MonkeyCache.FileStore.Barrel.Current.Empty("RecentSearch");
        }
        /// <summary>
        /// Resets to proximity 25, posted "7", sort "Best Match", no job type and no industries.
        /// ProxList, PostedList, SortList, IndustryList and the job type items share objects with
        /// SearchListModel, so these marks change there too. The SearchOptions rows are then
        /// rebuilt in the same order SetSelected uses.
        /// </summary>
        public void Clear()
        {
            Search.Keywords = null;
            ShowKwdTxtbox = false;
            Search.Location = null;
            ShowLocTxtbox = false;
            Search.JobTitle = null;
            ShowJTitleTxtbox = false;
            foreach (SelectableItem item in JobTypeItemList)
            {
                if (item.Selected)
                {
                    item.Selected = false;
                }
                    
            }
            foreach (SelectableItem item in IndustryList)
            {
                if (item.Selected)
                {
                    item.Selected = false;
                }
            }
            Industries = new List<string>();
            JobType = null;
            Proximity = 25;

            ProxList = ProxList.Select(x=> 
            {
                if (x.Id == "25")
                {
                    x.Selected = true;
                }
                else
                {
                    x.Selected = false;
                }
                return x;
            }).ToList();
            PostedList = PostedList.Select(x =>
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
            }).ToList();
            SortList = SortList.Select(x =>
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
            }).ToList();

            if (Proximity == 1)
            {
                ProximityTxt = string.Format(TextResourcing.Mobile.mileProx, Proximity.ToString());
            }
            else
            {
                ProximityTxt = string.Format(TextResourcing.Mobile.milesProx, Proximity.ToString());
            }
                
            JobTypeTxt = TextResourcing.Mobile.allJobTypes;
            IndustryTxt = TextResourcing.Mobile.allIndustries;
            Posted = "7";
            PostedTxt = string.Format(TextResourcing.Mobile.postedFormat, TextResourcing.Mobile.ResourceManager.GetString("postedCap_7"));
            Search.Sortby = "Best Match";
            SortByTxt = string.Format(TextResourcing.Mobile.sortByFormat, Search.Sortby);

            // Search.JobType becomes an empty string; SetSelected skips its job type marks for an
            // empty value just as for null.
            Search.JobType = "";
            Search.Industries = new List<string>();
            Search.Posted = "7";
            Search.Proximity = 25;

            SearchOptions.Clear();
            SearchOptions.Add(new SelectableItem(MultiItemSelectListViewModel.EnumListType.Prox.ToString(), ProximityTxt, false));
            SearchOptions.Add(new SelectableItem(MultiItemSelectListViewModel.EnumListType.JobType.ToString(), JobTypeTxt, false));
            SearchOptions.Add(new SelectableItem(MultiItemSelectListViewModel.EnumListType.Ind.ToString(), IndustryTxt, false));
            SearchOptions.Add(new SelectableItem(MultiItemSelectListViewModel.EnumListType.Posted.ToString(), PostedTxt, false));
            SearchOptions.Add(new SelectableItem(MultiItemSelectListViewModel.EnumListType.Sort.ToString(), SortByTxt, false));
        }

        /// <summary>
        /// The result from GetLocation counts as success when ErrorMsg is null or empty: the
        /// location fills Search.Location and its text box is shown. Otherwise the message appears
        /// in a popup and Search is left as it was.
        /// </summary>
        async Task GetUserLocation()
        {
            var results = await GetLocation();
            if (string.IsNullOrEmpty(results.ErrorMsg))
            {
                Search.Location = results.Location;
                ShowLocTxtbox = true;
            }
            else
            {
                Helpers.Popup.StartPopup(results.ErrorMsg);
            }
        }

        /// <summary>
        /// Marks every item of the SearchListModel list with the given type; both Select calls run
        /// only because ToList enumerates them, and their results are discarded. Search.Industries
        /// is then rebuilt from the Ind list whatever the type, e.g. SelectAll(Ind) over 10
        /// industries gives all 10 Ids.
        /// </summary>
        async Task SelectAll(MultiItemSelectListViewModel.EnumListType type)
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
            Search.Industries = SearchListModel.Where(x => x.ListType == MultiItemSelectListViewModel.EnumListType.Ind).SingleOrDefault().SelectableItems.Where(i => i.Selected).Select(x => x.Id).ToList();
        }
        /// <summary>
        /// Same walk as SelectAll with every flag cleared; after ClearAll(Ind), Search.Industries
        /// is empty, which SetLinkText labels as all industries.
        /// </summary>
        async Task ClearAll(MultiItemSelectListViewModel.EnumListType type)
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
            Search.Industries = SearchListModel.Where(x => x.ListType == MultiItemSelectListViewModel.EnumListType.Ind).SingleOrDefault().SelectableItems.Where(i => i.Selected).Select(x => x.Id).ToList();
        }

        /// <summary>
        /// Pushes CountryPage onto the main page's navigation stack; OnAppearing refreshes
        /// CountryTxt when this page's view calls it again.
        /// </summary>
        async Task ChangeCountry()
        {
            await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new CountryPage());
        }


        /// <summary>
        /// Works on the list whose IsSelected flag is set, the one open in the popup; exactly one
        /// list must be flagged and item must be in it. The toggle rule depends on the list's input
        /// type, and the switch below then copies the new choice into Search.
        /// </summary>
        async Task ItemSelect(SelectableItem item)
        {
            var listToAlter = SearchListModel.Where(x => x.IsSelected == true).SingleOrDefault();
            var index = listToAlter.SelectableItems.IndexOf(item);
            List<SelectableItem> rebuilt = new List<SelectableItem>();
            // Single: tapping an unselected item clears the others and selects it, while tapping
            // the selected item clears it and leaves nothing selected, e.g. with B selected,
            // tapping A selects only A, and tapping A again leaves none.
            if (listToAlter.Type == MultiItemSelectListViewModel.EnumInputType.Single)
            {
                if (item.Selected == false)
                {
                    foreach (var x in listToAlter.SelectableItems)
                    {
                        if (x.Id != item.Id && x.Selected == true)
                        {
                            x.Selected = false;
                        }
                        rebuilt.Add(x); 
                    }
                }
                else
                {
                    rebuilt = listToAlter.SelectableItems;
                }
                // rebuilt holds the same objects, so rebuilt[index] is the tapped item, and its
                // flag is flipped from the value it held before the loop.
                rebuilt[index].Selected = !item.Selected;
                listToAlter.SelectableItems = rebuilt;
            }
            else if (listToAlter.Type == MultiItemSelectListViewModel.EnumInputType.SingleRequired)
            {
                if (item.Selected == false)
                {
                    foreach (var x in listToAlter.SelectableItems)
                    {
                        if (x.Id != item.Id && x.Selected == true)
                        {
                            x.Selected = false;
                        }
                        rebuilt.Add(x);
                    }
                }
                else
                {
                    rebuilt = listToAlter.SelectableItems;
                }
                rebuilt[index].Selected = true;
                listToAlter.SelectableItems = rebuilt;
            }
            else
            {
                // Multi toggles only the tapped item and leaves the others untouched.
                var rebuild = listToAlter.SelectableItems;
                rebuild[index].Selected = !item.Selected;
                listToAlter.SelectableItems = rebuild;
            }

            // Prox, Sort and Posted read the one selected item. JobType uses ?. so that no
            // selection stores null, and the "All" item stores "0", which SetLinkText treats as
            // all job types. Ind stores every selected Id, e.g. 2 ticked items give a list of 2
            // Ids.
            switch (listToAlter.ListType)
            {
                case MultiItemSelectListViewModel.EnumListType.Prox:

                    Search.Proximity = int.Parse(listToAlter.SelectableItems.Where(i => i.Selected).SingleOrDefault().Id);
                    break;
                case MultiItemSelectListViewModel.EnumListType.Ind:
                    Search.Industries = listToAlter.SelectableItems.Where(i => i.Selected).Select(x => x.Id).ToList();
                    break;
                case MultiItemSelectListViewModel.EnumListType.Sort:
                    Search.Sortby = listToAlter.SelectableItems.Where(x => x.Selected).SingleOrDefault().Text;
                    break;
                case MultiItemSelectListViewModel.EnumListType.Posted:
                    Search.Posted = listToAlter.SelectableItems.Where(x => x.Selected).SingleOrDefault().Id;
                    break;
                case MultiItemSelectListViewModel.EnumListType.JobType:
                    Search.JobType = listToAlter.SelectableItems.Where(x => x.Selected).SingleOrDefault()?.Id;
                    break;

            }
        }


    }

}
