/*
 * Wraps one CV record from the CV service as a bindable object. The service-based constructors
 * copy its fields, format the added date through GetAddedDate and turn the recruiter and company
 * access codes into labels through GetAccess. Name, FileName, Selected and Valid raise
 * PropertyChanged when set, so bound views refresh. The other properties are plain and raise
 * nothing. Every constructor sets Valid to true, and the second service constructor also marks the
 * item selected when its name matches the given name.
 */
using System;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using com.lanvoto.jobSearchService;
using PelsaTix.ViewModels;

namespace PelsaTix.Models
{
    public class CVModel : INotifyPropertyChanged
    {
        private string _name;
        private string _fileName;
        private bool _selected;
        private bool _valid;

        /// <summary>
        /// This is the empty form. Only Valid is set, so Name, FileName, Id and the label strings
        /// stay null and Date stays at its default.
        /// </summary>
        public CVModel()
        {
            Valid = true;
        }

        public CVModel(com.LanvoTo.CVService.CVItem cv)
        {
            Name = cv.Name;
            FileName = cv.FileName;
            Searchable = cv.Searchable;
            Date = cv.CVDate;
            Id = cv.CVID;
            UploadMsg = cv.UploadMsg;
            DateString = GetAddedDate(cv.CVDate);
            Valid = true;
            // SearchableInfo can be null. In that case IndustryTxt, Agency and Company stay null
            // rather than becoming empty strings.
            if (cv.SearchableInfo != null)
            {
                IndustryTxt = cv.SearchableInfo.SearchableIndustryList;
                Agency = GetAccess(cv.SearchableInfo.RecruiterAccess);
                Company = GetAccess(cv.SearchableInfo.CompanyAccess);
            }
        }

        /// <summary>
        /// This does the same copying as the constructor above, plus a selection check against the
        /// given name.
        /// </summary>
        public CVModel(com.LanvoTo.CVService.CVItem cv, string selectName)
        {
            Name = cv.Name;
            FileName = cv.FileName;
            Searchable = cv.Searchable;
            Date = cv.CVDate;
            Id = cv.CVID;
            UploadMsg = cv.UploadMsg;
            DateString = GetAddedDate(cv.CVDate);
            // The string == comparison is ordinal and case-sensitive, and it runs against the Name
            // just assigned. A null selectName matches only a null name. Selected is only ever set
            // to true here and is otherwise left false.
            if(selectName == Name)
            {
                Selected = true;
            }
            Valid = true;
            if (cv.SearchableInfo != null)
            {
                IndustryTxt = cv.SearchableInfo.SearchableIndustryList;
                Agency = GetAccess(cv.SearchableInfo.RecruiterAccess);
                Company = GetAccess(cv.SearchableInfo.CompanyAccess);
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                RaisePropertyChanged(nameof(Name));
            }
        }

        public string FileName { 
            get { return _fileName; }
            set
            {
                _fileName = value;
                RaisePropertyChanged(nameof(FileName));
            }
        }

        public bool Searchable { get; set; }

        public DateTime Date { get; set; }

        public string Id { get; set; }

        public string UploadMsg { get; set; }

        public string DateString { get; set; }

        public string Base64 { get; set; }

        public string IndustryTxt { get; set; }

        public string Agency { get; set; }

        public string Company { get; set; }

        public bool Selected {
            get { return _selected; }
            set
            {
                _selected = value;
                RaisePropertyChanged(nameof(Selected));
            }
        }

        public bool Valid
        {
            get { return _valid; }
            set
            {
                _valid = value;
                RaisePropertyChanged(nameof(Valid));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName supplies the name when none is passed, but every setter here passes
        /// nameof explicitly. The handler is copied to a local first, so an unsubscribe between the
        /// null check and the call cannot cause a NullReferenceException.
        /// </summary>
        public void RaisePropertyChanged([CallerMemberName]string propertyName = "")
        {
            var changed = PropertyChanged;
            if (changed != null)
            {
                changed(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// The format uses the current culture: a two-digit day, the culture's abbreviated month
        /// name and a four-digit year, prefixed with "Added ".
        /// </summary>
        public string GetAddedDate(DateTime date)
        {
            string cDate = date.ToString("dd MMM yyyy");
            return "Added " + cDate;
        }

        /// <summary>
        /// Maps the single-letter codes A, Q and D to Visible, Restricted and Private. Any other
        /// code, including null or lowercase letters, falls through every case and returns an empty
        /// string.
        /// </summary>
        public string GetAccess(string Access)
        {
            string AccessType = "";
            switch(Access) {
                case "A":
                    AccessType = "Visible";
                    break;
                case "Q":
                    AccessType = "Restricted";
                    break;
                case "D":
                    AccessType = "Private";
                    break;
            }

            return AccessType;
        }
    }
}
