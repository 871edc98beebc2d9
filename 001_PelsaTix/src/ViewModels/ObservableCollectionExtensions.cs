/*
 * Adds ToObservableCollection, which copies any sequence into a new ObservableCollection in
 * enumeration order.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace PelsaTix.ViewModels
{
    public static class ObservableCollectionExtensions
    {
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> source)
        {
            return new ObservableCollection<T>(source);
        }
    }
}
