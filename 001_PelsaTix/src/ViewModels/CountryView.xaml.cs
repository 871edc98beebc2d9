/*
 * Loads a list of countries from the MonkeyCache barrel on a background task, then lets the user
 * filter it by name, pick one and close the page. GetCountries fills FullCountryList once, and
 * SearchCountries only derives CountryList from it, so a search run before loading finishes does
 * nothing. The pick moves through SelectedCountry to OkCommand. ClosePopUp then records it in
 * ReturnValue and in the barrel keys countryName and countryCode, and GetCountries reads
 * countryCode back to preselect the country next time.
 */
using com.LanvoTo.MobileAppService;
using MonkeyCache.FileStore;
using MvvmHelpers;
using MvvmHelpers.Commands;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelsaTix.ViewModels
{
    public class CountryViewModel : ViewModelBase
    {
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

        public Tuple<EnumOutputType, Country> ReturnValue;
        private Country _selectedCountry;
        private ObservableCollection<Country> _countryList;

        public new event PropertyChangedEventHandler PropertyChanged;

        public string MsgTitle { get; set; }

        public string Message { get; set; }

        public string InputValue { get; set; }

        public Country SelectedCountry
        {
            get
            {
                return _selectedCountry;
            }
            set
            {
                _selectedCountry = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<Country> CountryList 
        { 
            get
            {
                return _countryList;
            }
            set
            {
                _countryList = value;
                OnPropertyChanged();
            }
        } 

        public ObservableCollection<Country> FullCountryList { get; set; }

        public EnumInputType InputType { get; set; }
        public AsyncCommand OkCommand { get; protected set; }
        public AsyncCommand CancelCommand { get; protected set; }
        public AsyncCommand<string> SearchCommand { get; }
        public AsyncCommand<Country> CountrySelectCommand { get; }

        public CountryViewModel()
        {
            // GetCountries runs on a thread-pool task, so the constructor returns at once, and
            // both lists stay null until that task posts its results.
            new Task(GetCountries).Start();

            OkCommand = new AsyncCommand(async () => await ClosePopUp(EnumOutputType.Ok, SelectedCountry));

            CancelCommand = new AsyncCommand(async () => await ClosePopUp(EnumOutputType.Cancel, null));

            SearchCommand = new AsyncCommand<string>(SearchCountries);

            CountrySelectCommand = new AsyncCommand<Country>(CountrySelect);
        }

        private async void GetCountries()
        {
            var jsonDataList = Barrel.Current.Get<string>("DataList");
            ConfigData dataList = null;
            // When the cached DataList text is null, empty or whitespace, GetSearchParams is
            // called and the same key is read a second time, so the second read depends on that
            // call having stored it.
            if (string.IsNullOrWhiteSpace(jsonDataList))
            {
                GetSearchParams();
                dataList = DeserializeDataList(Barrel.Current.Get<string>("DataList"));
            }
            else
            {
                dataList = DeserializeDataList(jsonDataList);
            }
            // Replacing the bound collections and SelectedCountry is posted to the UI thread
            // because this method runs on a background task.
            Device.BeginInvokeOnMainThread(() =>
            {
            FullCountryList = new ObservableCollection<Country>(dataList.Countries.OrderBy(x => x.CountryName));
            CountryList = new ObservableCollection<Country>(FullCountryList);
            var currentCC = Barrel.Current.Get<string>("countryCode");
            // FirstOrDefault leaves SelectedCountry null when no country's CountryCode3 equals the
            // cached countryCode, for instance when nothing has been saved yet.
            SelectedCountry = FullCountryList.Where(c => c.CountryCode3 == currentCC).FirstOrDefault();
            });
        }

        private async Task SearchCountries(string text)
        {
            if (FullCountryList == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(text))
            {
                // An empty search restores the full list instance itself rather than a copy.
                CountryList = FullCountryList;
            }
            else
            {
                // Both sides are lowercased and the text may match anywhere in the name: "GER"
                // becomes "ger" and keeps both Germany and Algeria.
                CountryList = new ObservableCollection<Country>(FullCountryList.Where(c => c.CountryName.ToLower().Contains(text.ToLower())).ToList());
            }
        }

        private async Task CountrySelect(Country c)
        {
            SelectedCountry = c;
        }

        private async Task ClosePopUp(EnumOutputType outputType, Country inputValue)
        {
            ReturnValue = new Tuple<EnumOutputType, Country>(outputType, inputValue);
            // Cancel passes null, so only an OK with a selection overwrites the saved country; OK
            // with no selection returns (Ok, null) and leaves the barrel unchanged.
            if (inputValue != null)
            {
                Barrel.Current.Add<string>(key: "countryName", data: inputValue.CountryName, expireIn: TimeSpan.Zero);
                Barrel.Current.Add<string>(key: "countryCode", data: inputValue.CountryCode3, expireIn: TimeSpan.Zero);
            }
            // Pops the top page of the main page's navigation stack once ReturnValue has been set.
            await Application.Current.MainPage.Navigation.PopAsync();
        }
    }
}
