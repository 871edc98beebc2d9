/*
 * Backs a sort-choice popup that offers date and name orderings, each shown as a SortItemModel in
 * DateItems or NameItems. The constructor seeds Order and Sort from the caller's current choice
 * and lets FillList mark the matching entries. A tap through NameItemSelect or DateItemSelect
 * updates Order and Sort at once, marks that entry alone in its list and unmarks every entry of
 * the other list. OK returns the latest Order and Sort in ReturnValue, while Cancel returns the
 * caller's original tuple, so ReturnValue is never null after either command.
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
    public class SortListViewModel : ViewModelBase
    {
        public enum EnumOrder
        {
            Asc,
            Desc
        }

        public enum EnumShowType
        {
            Date,
            Name,
            All
        }

        public enum EnumSortType
        {
            Date,
            Name
        }

        public Tuple<EnumOrder, EnumSortType> ReturnValue;

        public new event PropertyChangedEventHandler PropertyChanged;

        public EnumOrder Order { get; set; }

        public EnumSortType Sort { get; set; }

        public EnumShowType ShowType { get; set; }

        public ObservableCollection<Models.SortItemModel> DateItems { get; set; }

        public ObservableCollection<Models.SortItemModel> NameItems { get; set; }

        #region Commands

        public AsyncCommand OkCommand { get; protected set; }
        public AsyncCommand CancelCommand { get; protected set; }
        public AsyncCommand<Models.SortItemModel> NameSelectCommand { get; }
        public AsyncCommand<Models.SortItemModel> DateSelectCommand { get; }

        #endregion Commands

        public SortListViewModel(EnumShowType Show, Tuple<EnumOrder, EnumSortType> current)
        {
            // The lambda reads Order and Sort when OK runs, not now, so it returns whatever the
            // last tap stored.
            OkCommand = new AsyncCommand(async () => await ClosePopUp(Order, Sort));

            NameSelectCommand = new AsyncCommand<Models.SortItemModel>(NameItemSelect);
            DateSelectCommand = new AsyncCommand<Models.SortItemModel>(DateItemSelect);

            ShowType = Show;
            Order = current.Item1;
            Sort = current.Item2;
            NameItems = new ObservableCollection<Models.SortItemModel>();
            DateItems = new ObservableCollection<Models.SortItemModel>();

            FillList(Show, current.Item2, current.Item1);

            // Cancel captures current itself, so it returns the values passed in even after taps
            // have changed Order and Sort.
            CancelCommand = new AsyncCommand(async () => await ClosePopUp(current.Item1, current.Item2));
        }

        public void FillList(EnumShowType show, EnumSortType currentType, EnumOrder currentOrder)
        {
            // Date and Name fill one list and mark entries by order alone, ignoring currentType:
            // with current (Desc, Name) and show Date, "Date Descending" is marked. All and
            // default fill both lists and mark an entry only when type and order both match, so at
            // most one of the four is marked. Default repeats All for values outside the three
            // named ones.
            switch(show)
            {
                case EnumShowType.Date:
                DateItems.Add(new Models.SortItemModel("Date Ascending", EnumSortType.Date, EnumOrder.Asc, currentOrder == EnumOrder.Asc ? true : false));
                DateItems.Add(new Models.SortItemModel("Date Descending", EnumSortType.Date, EnumOrder.Desc, currentOrder == EnumOrder.Desc ? true : false));
                break;

                case EnumShowType.Name:
                NameItems.Add(new Models.SortItemModel("Name Ascending", EnumSortType.Name, EnumOrder.Asc, currentOrder == EnumOrder.Asc ? true : false));
                NameItems.Add(new Models.SortItemModel("Name Descending", EnumSortType.Name, EnumOrder.Desc, currentOrder == EnumOrder.Desc ? true : false));
                break;

                case EnumShowType.All:
                // The single & evaluates both comparisons but gives the same result as && for bool
                // operands.
                DateItems.Add(new Models.SortItemModel("Date Ascending", EnumSortType.Date, EnumOrder.Asc, currentType == EnumSortType.Date & currentOrder == EnumOrder.Asc ? true : false));
                DateItems.Add(new Models.SortItemModel("Date Descending", EnumSortType.Date, EnumOrder.Desc, currentType == EnumSortType.Date & currentOrder == EnumOrder.Desc ? true : false));
                NameItems.Add(new Models.SortItemModel("Name Ascending", EnumSortType.Name, EnumOrder.Asc, currentType == EnumSortType.Name & currentOrder == EnumOrder.Asc ? true : false));
                NameItems.Add(new Models.SortItemModel("Name Descending", EnumSortType.Name, EnumOrder.Desc, currentType == EnumSortType.Name & currentOrder == EnumOrder.Desc ? true : false));
                break;

                default:
                DateItems.Add(new Models.SortItemModel("Date Ascending", EnumSortType.Date, EnumOrder.Asc, currentType == EnumSortType.Date & currentOrder == EnumOrder.Asc ? true : false));
                DateItems.Add(new Models.SortItemModel("Date Descending", EnumSortType.Date, EnumOrder.Desc, currentType == EnumSortType.Date & currentOrder == EnumOrder.Desc ? true : false));
                NameItems.Add(new Models.SortItemModel("Name Ascending", EnumSortType.Name, EnumOrder.Asc, currentType == EnumSortType.Name & currentOrder == EnumOrder.Asc ? true : false));
                NameItems.Add(new Models.SortItemModel("Name Descending", EnumSortType.Name, EnumOrder.Desc, currentType == EnumSortType.Name & currentOrder == EnumOrder.Desc ? true : false));
                break;
            }
        }

        private async Task ClosePopUp(EnumOrder order, EnumSortType sort)
        {
            ReturnValue = new Tuple<EnumOrder, EnumSortType>(order, sort);
            await PopupNavigation.Instance.PopAsync();
        }

        async Task NameItemSelect(Models.SortItemModel item)
        {
            // The copy keeps the order of NameItems, so index also addresses the same entry in
            // newList below.
            List<Models.SortItemModel> items = new List<Models.SortItemModel>(NameItems);

            int index = items.IndexOf(item);

            // Order and Sort change before any marking, so OK picks up the tap even though the
            // popup stays open.
            Sort = item.Type;
            Order = item.Order;

            List<Models.SortItemModel> newList = new List<Models.SortItemModel>();
            //update item
            if (!item.Selected)
            {
                // Other entries are unmarked by comparing Name, not reference. The tapped one is
                // then set true in either branch, so tapping a marked entry keeps it marked rather
                // than toggling it off.
                foreach (Models.SortItemModel itm in items)
                {
                    if (itm.Name != item.Name && itm.Selected)
                        itm.Selected = false;
                    newList.Add(itm);
                }
            }
            else
            {
                newList = items;
            }

            newList[index].Selected = true;

            NameItems = new ObservableCollection<Models.SortItemModel>(newList);
            // All stops at the first false, so the lambda returns true to visit every DateItem and
            // clear its mark, which keeps one selection across both lists.
            DateItems.All(x =>
            {
                x.Selected = false;
                return true;
            });
        }

        async Task DateItemSelect(Models.SortItemModel item)
        {
            List<Models.SortItemModel> items = new List<Models.SortItemModel>(DateItems);

            int index = items.IndexOf(item);

            Sort = item.Type;
            Order = item.Order;

            List<Models.SortItemModel> newList = new List<Models.SortItemModel>();
            //update item
            if (!item.Selected)
            {
                foreach (Models.SortItemModel itm in items)
                {
                    if (itm.Name != item.Name && itm.Selected)
                        itm.Selected = false;
                    newList.Add(itm);
                }
            }
            else
            {
                newList = items;
            }

            newList[index].Selected = true;

            DateItems = new ObservableCollection<Models.SortItemModel>(newList);
            // Mirrors NameItemSelect: tapping "Date Ascending" after "Name Descending" sets Sort
            // to Date and Order to Asc, and clears the name entries here.
            NameItems.All(x =>
            {
                x.Selected = false;
                return true;
            });
        }
    }
}
