/*
 * Loads a country list from cached configuration data, lets the user filter it by name and pick
 * one, then records the choice and closes the popup. The constructor starts GetCountries on a
 * background task, so FullCountryList, CountryList and SelectedCountry stay null until it
 * finishes, and a search does nothing in the meantime. CountryList is the filtered view for
 * display, while FullCountryList keeps the sorted set that every search starts from. Ok and Cancel
 * both go through ClosePopUp, which stores the result in ReturnValue before dismissing.
 */
using MonkeyCache.FileStore;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.Helpers;
using MvvmHelpers.Commands;
using com.LanvoTo.MobileAppService;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelsaTix.ViewModels
{
    public class CountrySelectViewModel : ViewModelBase
    {
        #region BoundProperties
        private Country _selectedCountry;
        public string MsgTitle { get; set; }
        public string Message { get; set; }
        public string InputValue { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;
        public Country SelectedCountry
        {
            get { return _selectedCountry; }
            set
            {
                _selectedCountry = value;
                base.OnPropertyChanged();
            }
        }
        private ObservableCollection<Country> _countryList;
        public ObservableCollection<Country> CountryList
        {
            get { return _countryList; }
            set
            {
                _countryList = value;
                base.OnPropertyChanged();
            }
        }
        public ObservableCollection<Country> FullCountryList { get; set; }
        public AsyncCommand OkCommand { get; protected set; }
        public AsyncCommand CancelCommand { get; protected set; }
        public AsyncCommand<string> SearchCommand { get; }
        public AsyncCommand<Country> CountrySelectCommand { get; }
        /// <summary>
        /// Set by ClosePopUp. OkCommand sets it to (Ok, SelectedCountry) and CancelCommand sets it
        /// to (Cancel, null).
        /// </summary>
        public Tuple<EnumOutputType, Country> ReturnValue;
        public EnumInputType InputType { get; set; }
        #endregion

        #region PrivateMethods
        /// <summary>
        /// Fills both lists from the "DataList" cache entry and preselects the country whose
        /// CountryCode3 equals the cached "countryCode".
        /// </summary>
        private async void GetCountries()
        {
            try
            {
            // get the default search params, storing them locally if not already cached
            string CachedSearch = Barrel.Current.Get<string>("DataList");
            ConfigData cd = null;
            if (String.IsNullOrWhiteSpace(CachedSearch))
            {
                // When the cached entry is empty or whitespace, GetSearchParams runs first and the
                // same key is read again before deserializing.
                base.GetSearchParams();
                cd = base.DeserializeDataList(Barrel.Current.Get<string>("DataList"));
            }
            else
            {
                cd = base.DeserializeDataList(CachedSearch);
            }
            // Sorted by CountryName, so both lists and every search result keep alphabetical
            // order.
            FullCountryList = new ObservableCollection<Country>(cd.Countries.OrderBy(x => x.CountryName));
            // A separate collection, so replacing CountryList during a search never changes
            // FullCountryList.
            CountryList = new ObservableCollection<Country>(FullCountryList);
            string currentCC = Barrel.Current.Get<string>(key: "countryCode");
            // Yields null when no country matches the cached code, and OkCommand would then return
            // that null.
            SelectedCountry = FullCountryList.Where(c => c.CountryCode3 == currentCC).FirstOrDefault();
            }
            catch (Exception ex)
            {
                // Any failure, such as a null Countries collection, is only written to debug
                // output and leaves the lists as they were.
                System.Diagnostics.Debug.WriteLine(ex);
            }
        }

        /// <summary>
        /// Matches substrings of CountryName without regard to case, so "ger" keeps both Germany
        /// and Algeria. Null or empty text restores the full list by assigning FullCountryList
        /// itself.
        /// </summary>
        private async Task SearchCountries(string text)
        {
            if (FullCountryList == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(text))
            {
                CountryList = FullCountryList;
            }
            else
            {
                CountryList = new ObservableCollection<Country>(FullCountryList.Where(c => c.CountryName.ToLower().Contains(text.ToLower())).ToList());
            }
        }

        private async Task CountrySelect(Country c)
        {
            SelectedCountry = c;
        }

        private async Task ClosePopUp(EnumOutputType outputType, Country inputValue)
        {
            // ReturnValue is set before the pop, so it already holds the result when the popup is
            // dismissed.
            ReturnValue = new Tuple<EnumOutputType, Country>(outputType, inputValue);
            await PopupNavigation.Instance.PopAsync(animate: true);
        }

        #endregion
        public enum EnumInputType
        {
            Ok,
            YesNo,
            OkCancel,
            OkCancelWithInput
        }
        public enum EnumOutputType
        {
            Ok,
            Yes,
            No,
            Cancel
        }

        #region MethodsAndConstructors
        public CountrySelectViewModel()
        {
            // set up the list of countries
            Task CountryList = new Task(GetCountries);
            CountryList.Start();
            // Set up Button Commands
            OkCommand = new AsyncCommand(() => ClosePopUp(EnumOutputType.Ok, SelectedCountry));
            CancelCommand = new AsyncCommand(() => ClosePopUp(EnumOutputType.Cancel, null));
            SearchCommand = new AsyncCommand<string>(SearchCountries);
            CountrySelectCommand = new AsyncCommand<Country>(CountrySelect);
        }

        #endregion


    }
}
