/*
 * Holds the criteria of one job search. Keywords, Location and JobTitle raise PropertyChanged on
 * every set, so bound entries refresh, while JobType, Industries, Proximity, Posted and Sortby are
 * plain properties that notify nothing. The three constructors differ in how Industries is filled:
 * empty, taken as given, or copied.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace PelsaTix.Models
{
    /// <summary>
    /// The criteria of one job search. Kept as a plain class so it round-trips through the
    /// DataContractSerializer and JSON.
    /// </summary>
    public class SearchModel : INotifyPropertyChanged
    {
        private string _keywords;
        private string _location;
        private string _jobTitle;

        /// <summary>
        /// Starts with an empty industry list, so Industries is not null after this constructor.
        /// </summary>
        public SearchModel()
        {
            Industries = new List<string>();
        }

        public SearchModel(string keywords, string location, string jobTitle, string jobType, List<string> industries, int proximity, string posted, string sortBy)
        {
            Keywords = keywords;
            Location = location;
            JobTitle = jobTitle;
            JobType = jobType;
            // Stores the caller's list itself, not a copy, so later changes to that list show
            // here; a null list stays null.
            Industries = industries;
            Proximity = proximity;
            Posted = posted;
            Sortby = sortBy;
        }

        /// <summary>
        /// Copies a history entry back into a search; the history's "All Jobs" and "Anywhere"
        /// placeholders stand for no keywords and no location.
        /// </summary>
        public SearchModel(SearchModel model)
        {
            Keywords = model.Keywords == "All Jobs" ? null : model.Keywords;
            Location = model.Location == "Anywhere" ? null : model.Location;
            JobTitle = model.JobTitle;
            JobType = model.JobType;
            // A new list, so editing this search's industries leaves the history entry unchanged;
            // a null Industries on the source throws ArgumentNullException here.
            Industries = new List<string>(model.Industries);
            Proximity = model.Proximity;
            Posted = model.Posted;
            Sortby = model.Sortby;
        }

        public string Keywords
        {
            get { return _keywords; }
            // Raises on every set, even when the value is unchanged.
            set { _keywords = value; RaisePropertyChanged(); }
        }
        public string Location
        {
            get { return _location; }
            set { _location = value; RaisePropertyChanged(); }
        }
        public string JobTitle
        {
            get { return _jobTitle; }
            set { _jobTitle = value; RaisePropertyChanged(); }
        }
        public string JobType { get; set; }
        public List<string> Industries { get; set; }
        public int Proximity { get; set; }
        public string Posted { get; set; }
        public string Sortby { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name, e.g. "Keywords" when called from
        /// the Keywords setter.
        /// </summary>
        public void RaisePropertyChanged([CallerMemberName]string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
