/*
 * Backs a popup where the user sets selections inside several option groups, each a
 * SearchListModel holding SelectableItems. ItemSelect edits the group whose IsSelected flag is
 * set, and that group's Type decides between toggling, single choice and single required choice.
 * SelectAll and ClearAll change every item in the groups of a given ListType. Edits are made in
 * place on the objects passed to the constructor. OkCommand hands back those same objects in
 * ReturnValue, CancelCommand hands back null, and both then close the top popup.
 */
using MvvmHelpers;
using MvvmHelpers.Commands;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PelsaTix.ViewModels
{
    public class MultiItemSelectListViewModel : ViewModelBase
    {
        public enum EnumInputType
        {
            Multi,
            Single,
            SingleRequired
        }

        public enum EnumListType
        {
            Prox,
            JobType,
            Ind,
            Posted,
            Sort,
            Email
        }

        public enum EnumOutputType
        {
            Ok,
            Cancel
        }

        /// <summary>
        /// Holds the outcome once ClosePopUp runs; the list is null on Cancel.
        /// </summary>
        public Tuple<EnumOutputType, List<Models.SearchListModel>> ReturnValue;
        private bool _singleSelect;
        private Models.SelectableItem _selectedItem;
        private ObservableCollection<object> _selectedItems;
        private ObservableCollection<Models.SelectableItem> _list;
        private ObservableCollection<Models.SearchListModel> _fullList;

        public new event PropertyChangedEventHandler PropertyChanged;

        public string MsgTitle { get; set; }

        public string Message { get; set; }

        public string InputValue { get; set; }

        public bool SingleSelect 
        { 
            get
            {
                return _singleSelect;
            }
            set
            {
                _singleSelect = value;
                OnPropertyChanged();
            }
        }

        public Models.SelectableItem SelectedItem 
        { 
            get
            {
                return _selectedItem;
            }
            set
            {
                _selectedItem = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<object> SelectedItems 
        {
            get
            {
                return _selectedItems;
            }
            set
            {
                _selectedItems = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<Models.SelectableItem> List 
        { 
            get
            {
                return _list;
            }
            set
            {
                _list = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<Models.SearchListModel> FullList 
        { 
            get
            {
                return _fullList;
            }
            set
            {
                _fullList = value;
                OnPropertyChanged();
            }
        }

        public EnumInputType InputType { get; set; }

        #region Commands

        public AsyncCommand OkCommand { get; protected set; }
        public AsyncCommand CancelCommand { get; protected set; }
        public AsyncCommand<Models.SelectableItem> SelectCommand { get; }
        public AsyncCommand<EnumListType> SelectAllCommand { get; }
        public AsyncCommand<EnumListType> ClearAllCommand { get; }
        public AsyncCommand<System.Collections.Generic.IList<object>> MultiSelectCommand { get; }
        public AsyncCommand ClearMultiSelectCommand { get; }
        public AsyncCommand MultiSelectAllCommand { get; }

        #endregion Commands

        public MultiItemSelectListViewModel(List<Models.SearchListModel> Options)
        {
            // The new collection copies the references in Options, not the groups themselves, so
            // selection changes made here are visible through the caller's own list too.
            FullList = new ObservableCollection<Models.SearchListModel>(Options);

            // OK returns a fresh List over the same group objects, carrying every change made
            // while the popup was open.
            OkCommand = new AsyncCommand(async () =>await ClosePopUp(EnumOutputType.Ok, FullList.ToList()));

            CancelCommand = new AsyncCommand(async () => await ClosePopUp(EnumOutputType.Cancel, null));

            SelectAllCommand = new AsyncCommand<EnumListType>(SelectAll);

            ClearAllCommand = new AsyncCommand<EnumListType>(ClearAll);

            SelectCommand = new AsyncCommand<Models.SelectableItem>(ItemSelect);
        }

        /// <summary>
        /// List must be set before this is called. In Single and SingleRequired modes,
        /// SingleOrDefault gives null when no item is marked and throws when more than one is, so
        /// those modes expect at most one marked item. Otherwise all marked items are gathered as
        /// objects for a multi-select control.
        /// </summary>
        public void SetSelected()
        {
            if (InputType == EnumInputType.Single || InputType == EnumInputType.SingleRequired)
            {
                SelectedItem = List.Where(x => x.Selected).SingleOrDefault();
                SingleSelect = true;
            }
            else
            {
                SelectedItems = new ObservableCollection<object>(List.Where(x => x.Selected));
                SingleSelect = false;
            }
        }

        async Task ItemSelect(Models.SelectableItem item)
        {
            // The group being edited is the one flagged IsSelected. The index locates the tapped
            // item in that group's list and stays valid below, because any rebuilt list keeps the
            // same order.
            var selectedItem = FullList.Where(x => x.IsSelected).SingleOrDefault();
            int index = selectedItem.SelectableItems.IndexOf(item);

            List<Models.SelectableItem> items = new List<Models.SelectableItem>();

            // Single mode toggles: tapping an unselected item clears any other marked item and
            // selects it, and tapping the marked one unselects it, so zero or one item stays
            // selected. With A, B and C where B is marked, tapping A leaves only A marked; tapping
            // A again leaves none.
            if (selectedItem.Type == EnumInputType.Single)
            {
                if (!item.Selected)
                {
                    foreach (Models.SelectableItem si in selectedItem.SelectableItems)
                    {
                        if (si.Id != item.Id && si.Selected)
                            si.Selected = false;
                        items.Add(si);
                    }
                }
                else
                {
                    items = selectedItem.SelectableItems;
                }

                items[index].Selected = !item.Selected;
                selectedItem.SelectableItems = items;
            }
            else if (selectedItem.Type == EnumInputType.SingleRequired)
            {
                if (!item.Selected)
                {
                    foreach (Models.SelectableItem si in selectedItem.SelectableItems)
                    {
                        if (si.Id != item.Id && si.Selected)
                            si.Selected = false;
                        items.Add(si);
                    }
                }
                else
                {
                    items = selectedItem.SelectableItems;
                }

                items[index].Selected = true;
                selectedItem.SelectableItems = items;
            }
            else
            {
                // Multi mode toggles just the tapped item and leaves the others as they are.
                items = selectedItem.SelectableItems;
                items[index].Selected = !item.Selected;
                selectedItem.SelectableItems = items;
            }
        }

        private async Task ClosePopUp(EnumOutputType outputType, List<Models.SearchListModel> inputValue)
        {
            ReturnValue = new Tuple<EnumOutputType, List<Models.SearchListModel>>(outputType, inputValue);
            // ReturnValue is set before the topmost popup is popped.
            await PopupNavigation.Instance.PopAsync();
        }

        async Task SelectAll(EnumListType type)
        {
            // Select is lazy, so ToList is what makes the lambdas run. The lists it builds are
            // discarded and only the Selected assignments matter. Groups with another ListType are
            // left unchanged.
            FullList.Select(x =>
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
        }

        async Task ClearAll(EnumListType type)
        {
            // Uses the same forced evaluation as SelectAll, setting Selected to false on every
            // item in the groups that match type.
            FullList.Select(x =>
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
        }
    }
}
