/*
 * Shows the stored search history, newest first, and lets the user rerun a past search or go on to
 * save it. On appearing, a separate task reads the "SearchHistory" string from the MonkeyCache
 * barrel, deserializes it with DataContractSerializer into a list and sorts it by SearchDate. It
 * then publishes the list, HasHistory and IsBusy on the main thread. Tapping an entry turns it
 * into a SearchModel and pushes a job list page, or an add-saved-search page, but only when
 * connected.
 */
using PelsaTix.Helpers;
using PelsaTix.Models;
using PelsaTix.Views;
using MonkeyCache.FileStore;
using MvvmHelpers.Commands;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PelsaTix.ViewModels
{
    public class SearchHistoryViewModel : ViewModelBase
    {
        /// <summary>
        /// Starts empty so bindings have a list before the first load. GetSearchHistory replaces it
        /// rather than filling it, so the setter's OnPropertyChanged is what refreshes the view.
        /// </summary>
        private ObservableCollection<SearchHistoryModel> _searchHistory = new ObservableCollection<SearchHistoryModel>();

        public ObservableCollection<SearchHistoryModel> SearchHistory
        {
            get { return _searchHistory; }
            set
            {
                _searchHistory = value;
                OnPropertyChanged();
            }
        }

        bool _hasHistory;
        /// <summary>
        /// True only when the last load produced at least one entry; ClearSearchHistory resets it
        /// to false.
        /// </summary>
        public bool HasHistory
        {
            get { return _hasHistory; }
            set
            {
                _hasHistory = value;
                OnPropertyChanged();
            }
        }

        public AsyncCommand SearchCommand { get; }
        public AsyncCommand ClearSearchHistoryCommand { get; }
        public AsyncCommand<SearchHistoryModel> SearchSelectCommand { get; }

        public AsyncCommand<SearchHistoryModel> SearchSaveCommand { get; }

        /// <summary>
        /// SearchCommand goes to the Search route, while the two typed commands receive the tapped
        /// SearchHistoryModel.
        /// </summary>
        public SearchHistoryViewModel()
        {
            CheckLoginStatus();
            Title = "Search History";

            SearchSelectCommand = new AsyncCommand<SearchHistoryModel>(OnItemSelected);
            SearchSaveCommand = new AsyncCommand<SearchHistoryModel>(OnItemSave);
            SearchCommand = new AsyncCommand(Search);
        }

        private async Task ExecuteLoadItemsCommand()
        {

        }

        /// <summary>
        /// IsBusy is cleared only at the end of GetSearchHistory's main-thread callback, so it
        /// covers the whole load; starting a Task lets this method return without waiting for the
        /// read.
        /// </summary>
        public void OnAppearing()
        {
            IsBusy = true;
            var task = new Task(GetSearchHistory);
            task.Start();
            base.OnAppearing();
        }

        public void OnDisappearing()
        {

        }

        private async void GetSearchHistory()
        {
            // Starts as an empty list so a missing entry leaves an empty list, which sets
            // HasHistory to false below.
            List<SearchHistoryModel> OrderedHistoryList = new List<SearchHistoryModel>();

            try
            {
                if (Barrel.Current.Exists(key: "SearchHistory"))
                {
                    string HistoryBarrel = Barrel.Current.Get<string>(key: "SearchHistory");
                    List<SearchHistoryModel> HistoryList;
                    // The barrel holds a string, so it is turned back into UTF-8 bytes to give the
                    // serializer a stream to read.
                    using (var stream = new MemoryStream(new UTF8Encoding().GetBytes(HistoryBarrel)))
                    {
                        var dataContractSerializer = new System.Runtime.Serialization.DataContractSerializer(typeof(List<SearchHistoryModel>));
                        HistoryList = (List<SearchHistoryModel>)dataContractSerializer.ReadObject(stream);
                    }

                    // Entries with SearchDate t1 < t2 < t3 come out ordered t3, t2, t1.
                    OrderedHistoryList = HistoryList.OrderByDescending(x => x.SearchDate).ToList();
                }
            }
            catch (Exception ex)
            {
                // A read or parse failure is logged and shown as an empty history, so the callback
                // below still runs and IsBusy is reset.
                System.Diagnostics.Debug.WriteLine(ex);
                OrderedHistoryList = new List<SearchHistoryModel>();
            }

            // The bound properties are set inside this callback so their change notifications are
            // raised on the main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                SearchHistory = new ObservableCollection<SearchHistoryModel>(OrderedHistoryList);

                if (SearchHistory.Count > 0)
                {
                    HasHistory = true;
                }
                else
                {
                    HasHistory = false;
                }

                IsBusy = false;
            });
        }

        /// <summary>
        /// Removes the stored entry first, then the in-memory items; Clear raises collection-change
        /// events, not a property change.
        /// </summary>
        public void ClearSearchHistory()
        {
            Barrel.Current.Empty(key: new string[] { "SearchHistory" });
            SearchHistory.Clear();
            HasHistory = false;
        }

        public async Task Search()
        {
            await Shell.Current.GoToAsync(state: "//Search");
        }

        async Task OnItemSelected(SearchHistoryModel item)
        {
            // The HasSearchedRecent flag is written before the null check, so a null selection
            // still sets it.
            Barrel.Current.Add<bool>(key: "HasSearchedRecent", data: true, expireIn: TimeSpan.Zero);
            if (item == null)
                return;

            SearchModel search = new SearchModel(item);

            if (!IsNotConnected)
            {
                await Application.Current.MainPage.Navigation.PushAsync(new JobListPage(search, false));
            }
            else
            {
                ShowNoInternetPop();
            }
        }

        /// <summary>
        /// Same steps as OnItemSelected, but it does not write HasSearchedRecent and opens
        /// AddSavedSearchPage instead of the job list.
        /// </summary>
        async Task OnItemSave(SearchHistoryModel item)
        {
            if (item == null)
                return;

            SearchModel search = new SearchModel(item);

            if (!IsNotConnected)
            {
                await Application.Current.MainPage.Navigation.PushAsync(new AddSavedSearchPage(search));
            }
            else
            {
                ShowNoInternetPop();
            }
        }
    }
}
