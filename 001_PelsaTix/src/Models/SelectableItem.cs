/*
 * A bindable choice built from an id, a text and a selected flag, or from an Industry or a JobType
 * of the mobile app service, which both start unselected.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using com.LanvoTo.MobileAppService;

namespace PelsaTix.Models
{
    /// <summary>
    /// One choice in a pill or option list; Text and Selected report changes to the bound views.
    /// </summary>
    public class SelectableItem : INotifyPropertyChanged
    {
        private string _text;
        private bool _selected;

        public SelectableItem()
        {
        }

        public SelectableItem(string id, string text, bool selected)
        {
            Id = id;
            Text = text;
            // These setters raise PropertyChanged too, but no handler can be attached yet during
            // construction.
            Selected = selected;
        }

        /// <summary>
        /// Id is the industry's MarketID and Text its DisplayNameLong.
        /// </summary>
        public SelectableItem(Industry industry) : this(industry.MarketID, industry.DisplayNameLong, false)
        {
        }

        /// <summary>
        /// Id is the JobTypeCode and Text the DisplayDescription.
        /// </summary>
        public SelectableItem(JobType jobType) : this(jobType.JobTypeCode, jobType.DisplayDescription, false)
        {
        }

        /// <summary>
        /// Id raises no PropertyChanged, so bindings do not see a later change to it.
        /// </summary>
        public string Id { get; set; }
        public string Text
        {
            get { return _text; }
            set { _text = value; RaisePropertyChanged(); }
        }
        public bool Selected
        {
            get { return _selected; }
            set { _selected = value; RaisePropertyChanged(); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void RaisePropertyChanged([CallerMemberName]string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
