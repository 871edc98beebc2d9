/*
 * Builds one job listing for display from either of the two service Job types or from a
 * FullJobItem. It copies the shared fields, resolves a localized job-type label, builds an image
 * URL and computes a short age label from the posted time. Title, Location, Salary,
 * AlreadyApplied, LastJob, Viewed and IsSaved raise PropertyChanged when set. JobType, Img,
 * Posted, PostedString and ShowImg do not. PostedString is computed once per constructor call, so
 * it does not advance as time passes.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using com.lanvoto.jobSearchService;
using PelsaTix.Resources.TextResourcing;

namespace PelsaTix.Models
{
    public class JobItem : INotifyPropertyChanged
    {
        private string _title;
        private string _location;
        private string _salary;
        private bool _alreadyApplied;
        private bool _lastJob;
        private bool _viewed;
        private bool _isSaved;

        public JobItem()
        {
        }

        public JobItem(com.lanvoto.jobSearchService.Job j)
        {
            Id = j.JobID;
            Title = j.JobTitle;
            Location = j.Location;
            Salary = j.Salary;
            AlreadyApplied = j.AlreadyApplied;
            // The resource key is "jobtype_" plus the lowercased type, and GetString returns null
            // for a missing key. A null JobType throws NullReferenceException before the lookup.
            // ToLower uses the current culture.
            JobType = Resources.TextResourcing.Mobile.ResourceManager.GetString("jobtype_" + j.JobType.ToLower());
            ShowImg = false;
            // ShowImg is cleared first and set true only once an image path exists, so Img stays
            // null whenever ShowImg is false.
            if (!string.IsNullOrEmpty(j.ListingImage))
            {
                // The relative path is appended to a fixed base URL, with every "LISTING" replaced
                // by "DETAIL". Then only the first matching rule applies: ".jp_HIDDEN" becomes
                // ".jpg", and otherwise any other "_HIDDEN" text is removed.
                Img = "https://assets.lanvoto.com/" + j.ListingImage.Replace("LISTING", "DETAIL");
                if(Img.Contains(".jp_HIDDEN"))
                {
                    Img = Img.Replace(".jp_HIDDEN", ".jpg");
                }
                else if(Img.Contains("_HIDDEN"))
                {
                    Img = Img.Replace("_HIDDEN", "");
                }
                ShowImg = true;
            }
            // Throws FormatException unless the text matches exactly. With the invariant culture,
            // the "/" and ":" separators are literal.
            Posted = DateTime.ParseExact(j.PostedDate, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            PostedString = GetJobPostedString(Posted);
        }

        public JobItem(com.lanvoto.SavedSearchService.Job j)
        {
            Id = j.JobID;
            Title = j.JobTitle;
            Location = j.Location;
            Salary = j.Salary;
            AlreadyApplied = j.AlreadyApplied;
            JobType = Resources.TextResourcing.Mobile.ResourceManager.GetString("jobtype_" + j.JobType.ToLower());
            ShowImg = false;
            if (!string.IsNullOrEmpty(j.ListingImage))
            {
                // Only the LISTING-to-DETAIL replacement is applied here; there is no "_HIDDEN"
                // rewriting.
                Img = "https://assets.lanvoto.com/" + j.ListingImage.Replace("LISTING", "DETAIL");
                ShowImg = true;
            }
            // This uses the same fixed pattern as the search-service constructor, so both service
            // types must send the posted date in identical text form.
            Posted = DateTime.ParseExact(j.PostedDate, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            PostedString = GetJobPostedString(Posted);
        }

        /// <summary>
        /// Copies values that are already converted, including Img as a finished URL and the
        /// localized JobType, so no resource lookup or date parsing happens here.
        /// </summary>
        public JobItem(FullJobItem fj)
        {

            Id = fj.Id;
            Title = fj.Title;
            Location = fj.Location;
            Salary = fj.Salary;
            AlreadyApplied = fj.AlreadyApplied;
            JobType = fj.JobType;
            ShowImg = false;
            if (!string.IsNullOrEmpty(fj.Img))
            {
                Img = fj.Img;
                ShowImg = true;
            }
            Posted = fj.Posted;
            PostedString = GetJobPostedString(Posted);
        }

        /// <summary>
        /// Compares against the local clock. Under one hour gives minutes, and under one day gives
        /// hours; span.Hours is the 0 to 23 component, so every same-day span over an hour takes
        /// the hours branch. Anything longer gives whole days. For example, 40 minutes gives "40m",
        /// 5 hours 10 minutes gives "5h", and 2 days 13 hours gives "3d".
        /// </summary>
        public string GetJobPostedString(DateTime postedDate)
        {
            TimeSpan span = DateTime.Now - postedDate;
            string postedBy = "";
            if(span.Hours < 1 && span.Days == 0)
            {
                postedBy = span.Minutes.ToString() + "m";
                // show minutes
            }
            else if (span.Hours <= 24 && span.Days == 0)
            {
                postedBy = span.Hours.ToString() + "h";
                // show hours
            }
            else
            {
                int days = span.Days;
                // Only the hours component is used to round the day count. For example, 2 days 12
                // hours stays "2d" because exactly 12 leftover hours rounds down.
                if (span.Hours > 12)
                {
                    days++;
                }
                postedBy = days.ToString() + "d";
            }
            return postedBy;
        }

        public string Id { get; set; }

        public string Title {
            get { return _title; }
            set
            {
                _title = value;
                RaisePropertyChanged(nameof(Title));
            }
        }

        public string Location {
            get { return _location; }
            set
            {
                _location = value;
                RaisePropertyChanged(nameof(Location));
            }
        }

        public string Salary {
            get {
                return _salary;
            }
            set
            {
                _salary = value;
                RaisePropertyChanged(nameof(Salary));
            }
        }

        public string JobType {
            get;
            set;
        }

        public string Img {
            get;
            set;
        }

        public DateTime Posted {
            get;
            set;
        }

        public string PostedString {
            get;
            set;
        }

        public bool ShowImg {
            get;
            set;
        }

        public bool AlreadyApplied {
            get {
                return _alreadyApplied;
            }
            set
            {
                _alreadyApplied = value;
                RaisePropertyChanged(nameof(AlreadyApplied));
            }
        }

        public bool LastJob
        {
            get{ return _lastJob; }
            set
            {
                _lastJob = value;
                RaisePropertyChanged(nameof(LastJob));
            }
        }

        public bool Viewed
        {
            get { return _viewed; }
            set
            {
                _viewed = value;
                RaisePropertyChanged(nameof(Viewed));
            }
        }

        public bool IsSaved
        {
            get { return _isSaved; }
            set
            {
                _isSaved = value;
                RaisePropertyChanged(nameof(IsSaved));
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
