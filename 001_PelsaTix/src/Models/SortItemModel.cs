/*
 * A sort choice of the sort popup. Name, Type and Order are given to the constructor and raise no
 * change events, while Selected notifies so the marked choice can change in place. Type and Order
 * use the enums nested in SortListViewModel.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using PelsaTix.ViewModels;

namespace PelsaTix.Models
{
    /// <summary>
    /// One sort choice of the sort popup: its label, field and direction, and whether it is marked.
    /// </summary>
    public class SortItemModel : INotifyPropertyChanged
    {
        public SortItemModel(string name, SortListViewModel.EnumSortType type, SortListViewModel.EnumOrder order, bool selected)
        {
            Name = name;
            Type = type;
            Order = order;
            Selected = selected;
        }

        public string Name { get; set; }

        public SortListViewModel.EnumSortType Type { get; set; }

        public SortListViewModel.EnumOrder Order { get; set; }

        private bool _selected;
        public bool Selected
        {
            get { return _selected; }
            set
            {
                _selected = value;
                // Raised on every set, also when the value is unchanged.
                RaisePropertyChanged(nameof(Selected));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void RaisePropertyChanged([CallerMemberName]string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
