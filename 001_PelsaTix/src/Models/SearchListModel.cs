/*
 * Groups a list of selectable items under a title, together with the input and list types from the
 * multi-item select view model and a selection flag. Only IsSelected raises PropertyChanged. The
 * list, title and types are plain properties set by the constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using PelsaTix.Resources.TextResourcing;
using PelsaTix.ViewModels;

namespace PelsaTix.Models
{
    public class SearchListModel : INotifyPropertyChanged
    {
        public SearchListModel(List<SelectableItem> list, string title, MultiItemSelectListViewModel.EnumInputType type, bool select, MultiItemSelectListViewModel.EnumListType listType)
        {
            // Stores the caller's List reference without copying it. Later changes by the caller
            // show up here, but a plain List sends no change notifications to bindings.
            SelectableItems = list;
            Title = title;
            Type = type;
            IsSelected = select;
            ListType = listType;
        }

        public List<SelectableItem> SelectableItems { get; set; }

        public string Title { get; set; }

        public MultiItemSelectListViewModel.EnumInputType Type { get; set; }

        public MultiItemSelectListViewModel.EnumListType ListType { get; set; }

        /// <summary>
        /// This is the backing store for IsSelected, declared as a private auto-property; it works
        /// the same as a field.
        /// </summary>
        private bool _isSelected { get; set; }
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                RaisePropertyChanged(nameof(IsSelected));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void RaisePropertyChanged([CallerMemberName]string propertyName = "")
        {
            var changed = PropertyChanged;
            if (changed != null)
            {
                changed(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
