/*
 * A salary option bound in a list: Id and Text are plain values that never notify, while Selected
 * and IsDisabled raise PropertyChanged so bound views can mark or grey the option in place.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace PelsaTix.Models
{
    /// <summary>
    /// One salary bound of a search: Id is the amount ("0" for no bound), Text its label.
    /// </summary>
    public class SearchSalary : INotifyPropertyChanged
    {
        public string Id { get; set; }

        public string Text { get; set; }

        private bool _selected;
        public bool Selected
        {
            get { return _selected; }
            set
            {
                _selected = value;
                // Raised on every set, also when the value is the same; the explicit name gives
                // the same "Selected" that CallerMemberName would.
                RaisePropertyChanged(nameof(Selected));
            }
        }

        private bool _isDisabled;
        public bool IsDisabled
        {
            get { return _isDisabled; }
            set
            {
                _isDisabled = value;
                RaisePropertyChanged(nameof(IsDisabled));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void RaisePropertyChanged([CallerMemberName]string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
