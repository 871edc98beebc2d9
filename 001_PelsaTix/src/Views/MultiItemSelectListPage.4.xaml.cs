/*
 * A popup page lets the user tick entries in a list and keeps the ticked ids as a single string in
 * SearchAttribArray. Each constructor picks where the list comes from: the cached or fetched
 * attribute list, a SearchProfile property chosen by name through reflection, a profile question
 * whose answers live in Preferences, or an attribute list cut down to given option ids with some
 * ids pre-ticked. Taps toggle IsSelected, keep an "ALL" entry exclusive and rebuild the id string.
 * SelectSearchList writes the string back, and FilterList restarts every search from a saved seed
 * copy before filling searchLists.
 */
using PelsaTix.Models;
using PelsaTix.Resources.TextResourcing;
using PelsaTix.ViewModels;
using FFImageLoading.Svg.Forms;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using Tracking;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Expander = Xamarin.CommunityToolkit.UI.Views.Expander;

namespace PelsaTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MultiItemSelectListPage : PopupPage
    {
        PopupViewModel _viewModel;
        /// <summary>
        /// Working list for the page; FilterList swaps it for a fresh copy of the seed list on
        /// every pass after the first.
        /// </summary>
        List<SearchListModel> _listModel;
        /// <summary>
        /// Name of a SearchProfile property, read and written by reflection; it also labels the
        /// tracking events.
        /// </summary>
        string _listType;
        /// <summary>
        /// Stays empty except in the profile question constructor, and SelectSearchList uses that
        /// to choose between the profile and Preferences.
        /// </summary>
        string _id = "";
        string _exclusive = "";
        string _require = "";
        string _require2 = "";
        public int[] IdArray;
        public MultiItemSelectListPage(PopupViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;

            Title = viewModel.Title;
            // Clears any id string left on the shared view model by an earlier use of the popup.
            _viewModel.SearchAttribArray = null;
            InitialListCheck(false);

            RefreshListView();
        }

        /// <summary>
        /// Reuses the view model's AttributeFullList when it has entries and no refresh is asked
        /// for, and only that path turns off pull-to-refresh; otherwise the list is fetched again
        /// with the refresh flag passed through.
        /// </summary>
        void InitialListCheck(bool isRefresh) {
            if (_viewModel.AttributeFullList != null && _viewModel.AttributeFullList.Count > 0 && !isRefresh)
            {
                _listModel = _viewModel.AttributeFullList;
                ListView.IsPullToRefreshEnabled = false;
            }
            else
            {
                _listModel = _viewModel.Services.FeedRead.SearchListModel("Attribute", isRefresh, _viewModel.ShowExtra);
            }
        }


        public MultiItemSelectListPage(string listType, SearchProfile searchProfile, PopupViewModel viewModel)
        {
            InitializeComponent();

            _viewModel = viewModel;

            _listType = listType;

            var profile = _viewModel.Services.Preferences.GetActiveProfile();
            // The stored active profile wins over the one passed in, so the argument is used only
            // when no active profile exists.
            searchProfile = profile != null ? profile : searchProfile;

            // _listType must name a property of SearchProfile; its string value seeds the
            // selection, and null becomes an empty string.
            SearchAttribArray = searchProfile.GetType().GetProperty(_listType).GetValue(searchProfile) as string == null ? "" : (string)searchProfile.GetType().GetProperty(_listType).GetValue(searchProfile);
            ListView.IsPullToRefreshEnabled = false;
            // The property name equals _listType and maps to a feed key, for example "Roles" reads
            // "SubCategory". Any other name leaves the list null. For "Contracts", a Default
            // policy with AllItems set drops entries whose Value is "Permanent".
            _listModel = searchProfile.GetType().GetProperty(_listType).Name switch
            {
                "Locations" => _viewModel.Services.FeedRead.SearchListModel("Location", false, _viewModel.ShowExtra),
                "Roles" => _viewModel.Services.FeedRead.SearchListModel("SubCategory", false, _viewModel.ShowExtra),
                "Contracts" => _viewModel.Services.Policy.ProfileRestriction("Default", "Contracts").AllItems ? _viewModel.Services.FeedRead.SearchListModel("Contract", false, _viewModel.ShowExtra).Where(x => x.Value != "Permanent").ToList() : _viewModel.Services.FeedRead.SearchListModel("Contract", false, _viewModel.ShowExtra),
                "Skills" => _viewModel.Services.FeedRead.SearchListModel("PopularSkill", false, _viewModel.ShowExtra),
                "BlockedCompanies" => _viewModel.Services.FeedRead.SearchListModel("BlockedCompanies", false, _viewModel.ShowExtra),
                _ => null,
            };


            RefreshListView();
        }

        public MultiItemSelectListPage(string id, string exclusive, string require, string require2, PopupViewModel viewModel)
        {
            InitializeComponent();

            _viewModel = viewModel;

            // Fixed label used for _listType in this mode; it only shows up in tracking text.
            _listType = "Profile Question";

            _id = id;
            _exclusive = exclusive;
            _require = require;
            _require2 = require2;

            // Answers saved earlier under "AnswersList_" plus the question id are loaded, with an
            // empty string when none exist.
            SearchAttribArray = Preferences.Get("AnswersList_" + _id, "");

            ListView.IsPullToRefreshEnabled = false;

            // The question id itself is the feed key for this question's options.
            _listModel = _viewModel.Services.FeedRead.SearchListModel(_id, false, _viewModel.ShowExtra);

            RefreshListView();
        }

        public MultiItemSelectListPage(int id, List<int> optionIds, int[] idArray, string title, PopupViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;

            Title = title;
            IdArray = idArray;

            // Always fetches a fresh attribute list instead of using the cached one.
            _listModel = _viewModel.Services.FeedRead.SearchListModel("Attribute", true, _viewModel.ShowExtra);

            // Mutable copy of the preselected ids; each id is removed once matched, so whatever is
            // left after the loop has not been placed yet.
            var realList = idArray.ToList();
            var tempList = new List<SearchListModel>();
            foreach (var searchList in _listModel)
            {
                var isChild = _viewModel.Services.Policy.IsChild(searchList);
                // Entries outside optionIds that are not children stay as they are; option entries
                // and children stay only when their RankId is preselected. With optionIds {5,6}
                // and idArray {6}, entry 5 is dropped and entry 6 is kept.
                if (!optionIds.Contains(searchList.RankId) && !isChild)
                {
                    tempList.Add(searchList);
                }
                else
                {
                    if (realList.Contains(searchList.RankId))
                    {
                        // A parent here is an entry with Expanded equal to -1 whose Children hold
                        // the same RankId; the parent, the entry and the matching child are all
                        // ticked.
                        var parent = _listModel.FirstOrDefault(x => x.Expanded == -1 && x.Children.Any(c => c.RankId == searchList.RankId));
                        if (parent is not null) {
                            parent.IsSelected = true;
                            searchList.IsSelected = true;
                            parent.Children.FirstOrDefault(a => a.RankId == searchList.RankId).IsSelected = true;
                        }
                        tempList.Add(searchList);
                    }
                    // Runs whether or not the id was preselected, so only ids never met in the
                    // first pass reach the second.
                    realList.Remove(searchList.RankId);
                }
            }

            // Ticks any remaining preselected ids found anywhere in the full list and adds them to
            // the result unless they are already there.
            if (realList.Count > 0) {
                foreach (SearchListModel singleList in _listModel)
                {
                    if (realList.Contains(singleList.RankId))
                    {
                        singleList.IsSelected = true;
                        if (!tempList.Contains(singleList))
                            tempList.Add(singleList);
                        realList.Remove(singleList.RankId);
                    }
                }
            }

            // Caches the reduced list, which InitialListCheck later reuses when the first
            // constructor opens without a refresh.
            _viewModel.AttributeFullList = tempList;

            // With no search text yet, the filter lets every entry through and fills searchLists
            // for the first display.
            FilterList();
            RefreshListView();
        }

        public string SearchAttribArray { get; set; }

        /// <summary>
        /// Commits the current id string and then rebinds the list with refreshing turned off.
        /// </summary>
        public void SelectSearchList()
        {
            if (String.IsNullOrEmpty(_id))
            {
                var searchProfile = _viewModel.Services.Preferences.GetActiveProfile();

                // Reflection writes the string back to the active profile property named by
                // _listType before the profile is saved again.
                searchProfile.GetType().GetProperty(_listType).SetValue(searchProfile, SearchAttribArray);
                _viewModel.Services.Preferences.SetActiveProfile(searchProfile);
            } else {
                // An empty answer string removes the stored value, so clearing all answers
                // clears the stored answers too.
                if (!String.IsNullOrEmpty(SearchAttribArray)) {
                    Preferences.Set("AnswersList_" + _id, SearchAttribArray, "");
                } else {
                    Preferences.Remove("AnswersList_" + _id, "");
                }
            }

            // Binds the list view to the flattened list built by FilterList.
            ListView.ItemsSource = searchLists;
            ListView.RefreshCommand = null;

            ListView.IsPullToRefreshEnabled = false;
            ListView.IsRefreshing = false;

        }


        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // The tapped grid's BindingContext is the row's SearchListModel; rows with a blank
            // title do nothing.
            var grid = sender as Grid;
            var item = grid.BindingContext as SearchListModel;
            if (string.IsNullOrWhiteSpace(item.Title))
            {
                return;
            }
            else
            {
                item.IsSelected = !item.IsSelected;
            }

            // Tracking fires only when the tapped entry is the first one in the working list.
            if (_listModel[0] == item)
                _viewModel.Services.Tracker.Track(TrackForce.Interaction, $"{_listType} popup selected");

            SetSelectedItem(item, _listModel);
            // After the "ALL" rules run, the id string is rebuilt from the selected entries of the
            // displayed list.
            SearchAttribArray = _viewModel.ListLoader.GetListIds("Selected", searchLists: searchLists);

            RefreshListView();
        }

        /// <summary>
        /// Keeps "ALL" exclusive. Ticking "ALL" unticks every entry from index 1 on, which assumes
        /// "ALL" sits at index 0, and ticking any other entry unticks "ALL" when the list has one.
        /// The parameter hides the field of the same name.
        /// </summary>
        private void SetSelectedItem(SearchListModel item, List<SearchListModel> _listModel)
        {
            if (item.IsSelected == true && item.Title == "ALL")
            {
                for (var i = 1; i < _listModel.Count; i++)
                {
                    _listModel[i].IsSelected = false;
                }
            }
            if (item.Title != "ALL" && item.IsSelected == true && _listModel.Where(a => a.Title == "ALL").FirstOrDefault() != null)
                _listModel.Where(a => a.Title == "ALL").FirstOrDefault().IsSelected = false;
        }

        /// <summary>
        /// Builds a row as an expander whose open state is bound to IsSelected, so ticking a row
        /// also shows its children, followed by a grey divider.
        /// </summary>
        View CreateSearchListItemView()
        {
            var expander = new Expander
            {
                Padding = new Thickness(10, 3)
            };
            // Because of this binding, a header tap that toggles IsSelected also opens or closes
            // the row.
            expander.SetBinding(Expander.IsExpandedProperty, nameof(SearchListModel.IsSelected));

            var headerGrid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                Margin = new Thickness(0, 10, 0, 0)
            };

            var tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += TapGestureRecognizer_Tapped;
            headerGrid.GestureRecognizers.Add(tapGesture);

            var titleLabel = new Label();
            titleLabel.SetBinding(Label.TextProperty, nameof(SearchListModel.Title));
            Grid.SetColumn(titleLabel, 0);
            titleLabel.Style = (Style)FindStaticResource("TitleLbl");
            titleLabel.FontSize = 20;
            headerGrid.Children.Add(titleLabel);

            var expandIcon = new SvgCachedImage
            {
                Source = SvgResource("resource://PelsaTix.Resources.SVGs.New.Icon_Expand.svg"),
                Margin = new Thickness(0, 0, 5, 0),
                HeightRequest = 20,
                WidthRequest = 20,
                HorizontalOptions = LayoutOptions.End
            };
            Grid.SetRow(expandIcon, 0);
            Grid.SetColumn(expandIcon, 2);
            // The two icons share a cell and use opposite bindings, so the expand icon shows while
            // the row is unticked and the collapse icon shows while it is ticked.
            expandIcon.SetBinding(IsVisibleProperty, nameof(SearchListModel.IsSelected), converter: (IValueConverter)FindStaticResource("InvertBool"));
            headerGrid.Children.Add(expandIcon);

            var collapseIcon = new SvgCachedImage
            {
                Source = SvgResource("resource://PelsaTix.Resources.SVGs.New.Icon_Collapse.svg"),
                Margin = new Thickness(0, 0, 5, 0),
                HeightRequest = 20,
                WidthRequest = 20,
                HorizontalOptions = LayoutOptions.End
            };
            Grid.SetRow(collapseIcon, 0);
            Grid.SetColumn(collapseIcon, 2);
            collapseIcon.SetBinding(IsVisibleProperty, nameof(SearchListModel.IsSelected));
            headerGrid.Children.Add(collapseIcon);

            expander.Header = headerGrid;
            expander.ContentTemplate = new DataTemplate(CreateChildItemView);

            var divider = new BoxView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 3,
                Color = Color.LightGray
            };

            var layout = new StackLayout();
            layout.Children.Add(expander);
            layout.Children.Add(divider);
            return layout;
        }

        ImageSource SvgResource(string path)
        {
            return (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString(path);
        }

        /// <summary>
        /// Looks up the key in the page's own resources first, then falls back to the application
        /// resources.
        /// </summary>
        object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        #region Search
        private List<SearchListModel> _filteredList { get; set; }
        private List<SearchListModel> _seedList { get; set; }
        /// <summary>
        /// Copies of each entry's children, keyed by the entry object, because filtering removes
        /// children from their parents and every pass has to put them back.
        /// </summary>
        private Dictionary<SearchListModel, List<SearchListModel>> _seedChildren;
        private string _lastSearch { get; set; }

        private void FilterList()
        {
            // Each filter pass starts again from the list saved before the first filter, so
            // narrowing the search text never works on an already filtered set.
            if (_seedList != null && _seedList.Count > 0)
            {
                // Restores the working list and every parent's children from the seed before
                // filtering again.
                _listModel = new List<SearchListModel>(_seedList);
                foreach (var seed in _seedChildren)
                {
                    seed.Key.Children = new List<SearchListModel>(seed.Value);
                }
            }
            else
            {
                // On the first pass the unfiltered list and each entry's children are saved as the
                // seed.
                _seedList = new List<SearchListModel>(_listModel);
                _seedChildren = new Dictionary<SearchListModel, List<SearchListModel>>();
                foreach (var item in _listModel)
                {
                    _seedChildren[item] = new List<SearchListModel>(item.Children);
                }
            }

            _filteredList = new List<SearchListModel>();

            //start parents first
            foreach (var parent in _listModel.Where(parent => StringContains(parent.Title.ToLower())).ToList())
            {
                _filteredList.Add(parent);
                _listModel.Remove(parent);

                //if child are removed move a copy of the parent
                if (parent.Children.Count > 0)
                {
                    // A copy of the parent collects its matching children and is inserted just
                    // before the parent, while children that do not match stay under the original
                    // parent.
                    var parentMoveCheck = new SearchListModel
                    {
                        Title = parent.Title,
                        MjLocationId = parent.MjLocationId,
                        RankId = parent.RankId,
                        SearchAlertId = parent.SearchAlertId,
                        IsSelected = parent.IsSelected,
                        Expanded = parent.Expanded,
                        Children = new List<SearchListModel>()
                    };


                    foreach (var child in parent.Children.Where(child => StringContains(child.Title.ToLower())).ToList()) {
                        parentMoveCheck.Children.Add(child);
                        parent.Children.Remove(child);
                    }
                    if (parentMoveCheck.Children.Count > 0) {
                        _filteredList.Insert(_filteredList.IndexOf(parent), parentMoveCheck);
                    }
                }
            }

            //now add any other children
            foreach (var parentItem in _listModel.Where(x => x.Children.Count > 0))
            {
                foreach (var childItem in parentItem.Children.ToList())
                {
                    _filteredList.Add(childItem);
                    parentItem.Children.Remove(childItem);
                }
            }


            // Empty or null search text matches every title.
            bool StringContains(string title) => string.IsNullOrEmpty(_lastSearch) || title.ToLower().Contains(_lastSearch.ToLower());

            // Shows the filtered result.
            ListView.BeginRefresh();
            // The result is assigned between BeginRefresh and EndRefresh so the list view shows
            // the refresh while it changes.
            searchLists = _filteredList;
            ListView.EndRefresh();

        }

        public void OnSearchBarTextChanged(object sender, TextChangedEventArgs e)
        {
            _viewModel.Services.Tracker.Track(TrackForce.NonInteraction, $"{_listType} search filter");
            // Stores the new text before filtering, because StringContains reads _lastSearch and
            // not the event argument.
            _lastSearch = e.NewTextValue;
            FilterList();
        }
        #endregion
    }
}
