/*
 * Presents a list of SelectableItem objects in a popup for single, required-single or multiple
 * selection, and returns the whole list with its Selected flags. Selection lives in each item's
 * Selected property. SetSelected copies it into SelectedItem or SelectedItems and sets
 * SingleSelect so the view can pick a mode. ItemSelect, SelectAll and ClearAll change the flags
 * and reassign List so its setter raises a change notification. OkCommand returns a copy of List,
 * and CancelCommand returns null.
 */
using PelsaTix.Models;
using PelsaTix.ViewModels;
using MonkeyCache.FileStore;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.Helpers;
using MvvmHelpers.Commands;
using Xamarin.Forms;

namespace PelsaTix.ViewModels
{
    public class ItemSelectListViewModel : ViewModelBase
    {
        #region BoundProperties
        public string MsgTitle { get; set; }
        public string Message { get; set; }
        public string InputValue { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;
        public AsyncCommand OkCommand { get; protected set; }
        public AsyncCommand CancelCommand { get; protected set; }
        public AsyncCommand<SelectableItem> SelectCommand { get; }
        public AsyncCommand<IList<object>> MultiSelectCommand { get; }
        public AsyncCommand ClearMultiSelectCommand { get; }
        public AsyncCommand MultiSelectAllCommand { get; }
        public Tuple<EnumOutputType, List<SelectableItem>> ReturnValue;
        public EnumInputType InputType { get; set; }

        private bool _singleSelect;
        public bool SingleSelect { get { return _singleSelect; } set { _singleSelect = value; base.OnPropertyChanged(); } }

        private SelectableItem _selectedItem;
        public SelectableItem SelectedItem { get { return _selectedItem; } set { _selectedItem = value; base.OnPropertyChanged(); } }

        private ObservableCollection<object> _selectedItems;
        public ObservableCollection<object> SelectedItems { get { return _selectedItems; } set { _selectedItems = value; base.OnPropertyChanged(); } }

        private ObservableCollection<SelectableItem> _list;
        public ObservableCollection<SelectableItem> List { get { return _list; } set { _list = value; base.OnPropertyChanged(); } }
        #endregion

        #region PublicMethods

        /// <summary>
        /// In the two single modes, SingleOrDefault gives null when nothing is selected and throws
        /// when more than one item is selected. Multi mode collects every selected item.
        /// </summary>
        public void SetSelected()
        {

            if (InputType == EnumInputType.Single || InputType == EnumInputType.SingleRequired)
            {
                SelectedItem = List.Where(x => x.Selected == true).SingleOrDefault();
                SingleSelect = true;
            }
            else
            {
                SelectedItems = new ObservableCollection<object>(List.Where(x => x.Selected == true));
                SingleSelect = false;
            }
        }
        #endregion
        #region PrivateMethods
        /// <summary>
        /// The item must be in List, because its IndexOf position is used to set the flag and -1
        /// would fail. Single mode toggles the tapped item and clears the rest. For example, with A
        /// selected, tapping B leaves only B selected, and tapping B again leaves nothing selected.
        /// </summary>
        private async Task ItemSelect(SelectableItem item)
        {
            int chosenIndex = List.IndexOf(item);
            ObservableCollection<SelectableItem> returnObject = new ObservableCollection<SelectableItem>();
            if (InputType == EnumInputType.Single)
            {
                // A tap on an unselected item rebuilds the list into a new collection while
                // clearing the other flags. A tap on an already selected item reuses List as it
                // is.
                if (!item.Selected)
                {
                    // deselect all others
                    foreach (SelectableItem s in List)
                    {
                        if (s.Id != item.Id && s.Selected == true)
                        {
                            s.Selected = false;
                        }
                        returnObject.Add(s);
                    }
                }
                else
                {
                    returnObject = List;
                }
                // select the chosen one
                returnObject[chosenIndex].Selected = !item.Selected;
                List = returnObject;
            }
            else if (InputType == EnumInputType.SingleRequired)
            {
                // SingleRequired differs only in always setting the flag to true. Tapping the
                // selected item therefore keeps it selected, so once a choice is made it cannot be
                // removed.
                if (!item.Selected)
                {
                    // deselect all others
                    foreach (SelectableItem s in List)
                    {
                        if (s.Id != item.Id && s.Selected == true)
                        {
                            s.Selected = false;
                        }
                        returnObject.Add(s);
                    }
                }
                else
                {
                    returnObject = List;
                }
                // select the chosen one
                returnObject[chosenIndex].Selected = true;
                List = returnObject;
            }
            else
            {
                // Multi mode flips only the tapped item and reassigns the same collection to raise
                // the notification.
                ObservableCollection<SelectableItem> RO = List;
                RO[chosenIndex].Selected = !item.Selected;
                List = RO;
            }
        }
        private async Task ClosePopUp(EnumOutputType outputType, List<SelectableItem> inputValue)
        {
            ReturnValue = new Tuple<EnumOutputType, List<SelectableItem>>(outputType, inputValue);
            await PopupNavigation.Instance.PopAsync(animate: true);
        }

        private async Task SelectAll()
        {
            // The flags are set inside Select, and ToList forces that to run for every item before
            // the new collection is built. ClearAll below does the same with false.
            List = new ObservableCollection<SelectableItem>(List.Select(x => { x.Selected = true; return x; }).ToList());
        }

        private async Task ClearAll()
        {
            List = new ObservableCollection<SelectableItem>(List.Select(x => { x.Selected = false; return x; }).ToList());
        }
        #endregion
        public enum EnumInputType
        {
            Multi,
            Single,
            SingleRequired
        }
        public enum EnumOutputType
        {
            Ok,
            Cancel
        }

        #region MethodsAndConstructors
        public ItemSelectListViewModel(string Title, List<SelectableItem> Items, EnumInputType Type)
        {
            MsgTitle = Title;
            InputType = Type;
            // Wraps Items in an observable collection. A null Items throws here.
            List = new ObservableCollection<SelectableItem>(Items);

            // Returns every item, selected or not, so the caller reads the Selected flags to find
            // the choice.
            OkCommand = new AsyncCommand(() => ClosePopUp(EnumOutputType.Ok, List.ToList()));
            CancelCommand = new AsyncCommand(() => ClosePopUp(EnumOutputType.Cancel, null));
            SelectCommand = new AsyncCommand<SelectableItem>(ItemSelect);
            ClearMultiSelectCommand = new AsyncCommand(ClearAll);
            MultiSelectAllCommand = new AsyncCommand(SelectAll);

            // Runs last, after List is filled, so the initial Selected flags of the passed items
            // decide SelectedItem or SelectedItems and SingleSelect.
            SetSelected();
        }

        #endregion
    }
}
