/*
 * Shows a popup list of selectable items and marks which ones start out selected. The constructor
 * wraps the arguments in a SearchListModel, binds the page to it and sets its PageIsActive flag.
 * It then preselects items: multi-select lists take them from the parent's Items or FavItems
 * depending on list type, WorkTypes takes them from FavItems, and other single-select lists take
 * them by matching previousText. OnDisappearing and OnAppearingAnimationEnd share the PageIsActive
 * flag to decide whether the popup pops itself off the navigation stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelsaTix.Models;
using PelsaTix.ViewModels;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TabEnums = PelsaTix.ViewModels.SearchCriteriaViewModel.EnumsSearch.TabEnum;

namespace PelsaTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MultiItemSelectListPage : PopupPage
    {
        /// <summary>
        /// Page state and binding source; its PageIsActive flag is read and cleared by both
        /// overrides below.
        /// </summary>
        SearchListModel SearchListModel { get; set; }

        public MultiItemSelectListPage(string title, List<SelectableItem> selectableItems, SearchListViewModel parent, bool isMultiSelect, MultiItemSelectListViewModel.EnumListType listType, string previousText = null, TabEnums tabEnum = TabEnums.SearchCriteria)
        {
            InitializeComponent();

            // Type is always Editable here, whatever list type is passed in.
            SearchListModel = new SearchListModel(isMultiSelect)
            {
                Title = title,
                SelectableItems = selectableItems,
                ListType = listType,
                Parent = parent,
                Type = MultiItemSelectListViewModel.EnumInputType.Editable,
                PreviousText = previousText,
                TabEnum = tabEnum
            };
            BindingContext = SearchListModel;
            // Set after the binding is in place so the flag starts true; OnDisappearing only pops
            // the popup while it is true.
            SearchListModel.PageIsActive = true;

            //if the picker is opened from multi or stacked line, it'll open the picker with the default item selected. If search item selected, it'll be highlighted as well.
            if (isMultiSelect)
            {
                switch (listType)
                {
                    // Single select Items in a Multi line list requires an update of certain other lists
                    case MultiItemSelectListViewModel.EnumListType.KeywordDate:
                    case MultiItemSelectListViewModel.EnumListType.JobTypes:
                    case MultiItemSelectListViewModel.EnumListType.Disciplines:
                    case MultiItemSelectListViewModel.EnumListType.Distance:
                        // For each parent item, the selectable item with the same Id is marked; if
                        // none matches, the item with Id 0 is marked instead, so the list must
                        // hold an Id 0 item or First throws. Example: parent Ids {3, 9}, list Ids
                        // {0, 3, 5} gives 3 and 0 selected.
                        if (parent?.Items != null)
                        {
                            foreach (var item in parent.Items)
                            {
                                if (selectableItems.Exists(x => x.Id == item.Id))
                                    selectableItems.First(x => x.Id == item.Id).IsSelected = true;
                                else
                                    selectableItems.First(x => x.Id == 0).IsSelected = true;//default selection item
                            }
                        }
                        break;

                    // Special list view used when there are multiple single select items
                    case MultiItemSelectListViewModel.EnumListType.SalaryRange:
                    case MultiItemSelectListViewModel.EnumListType.YearXp:
                    case MultiItemSelectListViewModel.EnumListType.LanguageSkill:
                        // Unlike the case above, FavItems with no matching Id are skipped and no
                        // default is marked; earlier IsSelected values on the list are left as
                        // they are.
                        if (parent?.FavItems != null)
                        {
                            foreach (var item in parent.FavItems)
                            {
                                if (selectableItems.Exists(x => x.Id == item.Id))
                                    selectableItems.First(x => x.Id == item.Id).IsSelected = true;
                            }
                        }
                        break;
                }
            }
            else
            {
                switch (listType)
                {
                    case MultiItemSelectListViewModel.EnumListType.WorkTypes: //single select item in a stacked layout
                        if (parent?.FavItems != null)
                        {
                            foreach (var item in parent.FavItems)
                            {
                                if (selectableItems.Exists(x => x.Id == item.Id))
                                    selectableItems.First(x => x.Id == item.Id).IsSelected = true;
                            }
                        }
                        break;
                    default:
                        // Clears every selection, then selects by name. Example: previousText "B"
                        // with A selected and B not gives only B selected; items sharing that name
                        // are all selected.
                        foreach (var item in selectableItems)
                        {
                            if (item.IsSelected) item.IsSelected = false;
                            if (previousText == item.Name) item.IsSelected = true;
                        }
                        break;
                }
            }
        }

        protected override void OnDisappearing()
        {
            if (SearchListModel.PageIsActive)
            {
                // The pop is queued on the main thread without animation and is not awaited, and
                // the flag is cleared in the same queued action, so base.OnDisappearing runs
                // before either happens.
                Device.InvokeOnMainThreadAsync(() => 
                {
                    Navigation?.PopPopupAsync(false);
                    SearchListModel.PageIsActive = false;
                });
            }
            base.OnDisappearing();
        }

        protected override void OnAppearingAnimationEnd()
        {
            // Reads the same flag once the entry animation has finished.
            if (!SearchListModel.PageIsActive)
            {
                OnDisappearing();//close automatically
            }
            base.OnAppearingAnimationEnd();
        }
    }
}
