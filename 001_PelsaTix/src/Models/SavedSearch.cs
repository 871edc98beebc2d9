/*
 * Turns a saved-search record from the saved-search service into a bindable list item. It copies
 * the id, name, creation date, email frequency and feature flags, then derives an email-frequency
 * label and a HasFeatures flag. Only Selected and ShowNormal raise PropertyChanged, which lets the
 * list toggle an item's selection and display mode. The copied and derived values are set once in
 * the constructor.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using com.lanvoto.SavedSearchService;
using PelsaTix.Resources.TextResourcing;
using PelsaTix.ViewModels;

namespace PelsaTix.Models
{
    public class SavedSearch : INotifyPropertyChanged
    {
        private bool _selected;
        private bool _showNormal;

        public SavedSearch()
        {

        }

        public SavedSearch(SavedSearchItem s)
        {
            Id = s.SearchID;
            SearchName = s.SearchName;
            CreatedDate = s.CreatedDate;
            EmailFrequency = s.EmailFrequency;
            // A frequency of zero or below leaves EmailFreqTxt null. Otherwise the label comes
            // from the resource key "emailFreq_" plus the number; for example, 7 looks up
            // "emailFreq_7". The result is uppercased using the current culture.
            if (EmailFrequency > 0)
            {
                EmailFreqTxt = Mobile.ResourceManager.GetString("emailFreq_" + EmailFrequency.ToString()).ToUpper();
            }
            FeaturesBitFlag = s.Features;
            // Any positive value sets HasFeatures without examining individual bits. Zero or a
            // negative value leaves it false.
            if(FeaturesBitFlag > 0)
            {
                HasFeatures = true;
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

        public string Id { get; set; }

        public string SearchName { get; set; }

        public DateTime CreatedDate { get; set; }

        public int EmailFrequency { get; set; }

        public int FeaturesBitFlag { get; set; }

        public bool HasFeatures { get; set; }

        public string EmailFreqTxt { get; set; }

        public bool Selected {
            get { return _selected; }
            set
            {
                _selected = value;
                RaisePropertyChanged(nameof(Selected));
            }
        }

        public bool ShowNormal
        {
            get { return _showNormal; }
            set
            {
                _showNormal = value;
                RaisePropertyChanged(nameof(ShowNormal));
            }
        }
    }
}
