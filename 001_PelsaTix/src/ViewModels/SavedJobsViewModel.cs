/*
 * Loads the saved-job list from a MonkeyCache barrel entry keyed "SavedJobs", where it is stored
 * as DataContractSerializer XML text, and exposes it as an observable collection for binding. Each
 * change to the list (removing one job, pruning old postings, deleting a multi-selection)
 * re-serializes the whole collection and writes it back under the same key. SingleSelect and
 * MultiSelect switch the view between two modes: a tap opens the job's detail page, or a tap
 * toggles the job's selection for deletion. The per-job flags Selected and ShowNormal are reset on
 * each mode change so the item templates match the mode. HasSaved tracks whether the list is
 * non-empty.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;
using PelsaTix.Models;
using PelsaTix.Views;
using MonkeyCache.FileStore;
using MvvmHelpers.Commands;
using Xamarin.Forms;

namespace PelsaTix.ViewModels
{
    public class SavedJobsViewModel : ViewModelBase
    {
        private bool _singleSelect;
        private bool _hasSaved;
        private bool _multiSelect;

        private ObservableCollection<SavedJobModel> _savedJobs =
            new ObservableCollection<SavedJobModel>();

        public ObservableCollection<SavedJobModel> SavedJobs
        {
            get { return _savedJobs; }
            set
            {
                _savedJobs = value;
                OnPropertyChanged(nameof(SavedJobs));
            }
        }

        public bool SingleSelect
        {
            get { return _singleSelect; }
            set
            {
                _singleSelect = value;
                OnPropertyChanged(nameof(SingleSelect));
            }
        }

        public bool HasSaved
        {
            get { return _hasSaved; }
            set
            {
                _hasSaved = value;
                OnPropertyChanged(nameof(HasSaved));
            }
        }

        public bool MultiSelect
        {
            get { return _multiSelect; }
            set
            {
                _multiSelect = value;
                OnPropertyChanged(nameof(MultiSelect));
            }
        }

        public AsyncCommand ClearSearchHistoryCommand { get; }
        public AsyncCommand<SavedJobModel> SearchSelectCommand { get; }
        public AsyncCommand<SavedJobModel> RemoveSavedJobCommand { get; }
        public AsyncCommand TrashCommand { get; }
        public AsyncCommand TrashCancelCommand { get; }
        public AsyncCommand DeleteManyCommand { get; }
        public AsyncCommand SearchCommand { get; }
        public DateTime InitialLoad { get; set; }

        public SavedJobsViewModel()
        {
            Title = "Saved Jobs";

            SearchSelectCommand =
                new AsyncCommand<SavedJobModel>(OnItemSelected);

            RemoveSavedJobCommand =
                new AsyncCommand<SavedJobModel>(RemoveSavedJob);

            TrashCommand =
                new AsyncCommand(TrashSelected);

            TrashCancelCommand =
                new AsyncCommand(TrashCancelSelected);

            DeleteManyCommand =
                new AsyncCommand(DeleteMany);

            // Starts in single-select mode, so a tap on a job navigates to its details instead of
            // toggling its selection.
            SingleSelect = true;
            SearchCommand = new AsyncCommand(Search);
        }

        private async Task ExecuteLoadItemsCommand()
        {
        }

        public void OnAppearing()
        {
            // IsBusy is cleared at the end of GetSavedJobs, after the queued load finishes.
            IsBusy = true;
            base.OnAppearing();

            Device.BeginInvokeOnMainThread(GetSavedJobs);
        }

        public void OnDisappearing()
        {
        }

        /// <summary>
        /// Queued on the UI thread by OnAppearing, so SavedJobs and the flags are assigned
        /// on the UI thread. Exceptions from this async void method are not seen by the caller.
        /// </summary>
        private async void GetSavedJobs()
        {
            // Cleared first, so the view shows an empty list until the load completes; if the key
            // is missing it stays empty and HasSaved is left unchanged.
            SavedJobs = new ObservableCollection<SavedJobModel>();

            var sortedSavedJobs = new List<SavedJobModel>();

            if (Barrel.Current.Exists(key: "SavedJobs"))
            {
                var cacheString = Barrel.Current.Get<string>(key: "SavedJobs");

                using (var stream =
                    new MemoryStream(new UTF8Encoding().GetBytes(cacheString)))
                {
                    var unSortedSavedJobs =
                        (List<SavedJobModel>)new DataContractSerializer(
                                typeof(List<SavedJobModel>))
                            .ReadObject(stream);

                    // Newest saved first; a job saved today is placed before one saved yesterday.
                    sortedSavedJobs = unSortedSavedJobs
                        .OrderByDescending(x => x.DateSaved)
                        .ToList();
                }

                foreach (var job in sortedSavedJobs)
                {
                    // Selection state written into the cache is discarded, so every load starts in
                    // the unselected, single-select look.
                    job.Selected = false;
                    job.ShowNormal = false;
                }

                SavedJobs =
                    new ObservableCollection<SavedJobModel>(sortedSavedJobs);

                // Also sets HasSaved and rewrites the cache, so it runs after SavedJobs holds the
                // loaded list.
                RemoveOutdated();
            }

            IsBusy = false;
        }

        public async Task RemoveSavedJob(SavedJobModel item)
        {
            // If the item is not in the list, nothing is removed, but the unchanged list is still
            // written back.
            SavedJobs.Remove(item);
            string serialized = null;

            using (var ms = new MemoryStream())
            {
                var ser = new DataContractSerializer(typeof(List<SavedJobModel>));
                ser.WriteObject(ms, SavedJobs);
                // Rewinds the stream after writing, so the reader gets the XML from its start.
                ms.Seek(0, SeekOrigin.Begin);

                using (var reader = new StreamReader(ms))
                {
                    serialized = reader.ReadToEnd();
                }
            }

            // Only clears HasSaved; removing a job never sets it to true.
            if (SavedJobs.Count == 0)
            {
                HasSaved = false;
            }

            // Overwrites the whole stored list with the current collection, the same key
            // GetSavedJobs reads.
            Barrel.Current.Add(key: "SavedJobs", data: serialized,
                expireIn: TimeSpan.Zero);
        }

        public async Task RemoveOutdated()
        {
            // Iterates a copy because removing from SavedJobs while enumerating it would
            // invalidate the enumerator.
            var jobList = new List<SavedJobModel>(SavedJobs);

            foreach (var job in jobList)
            {
                // The cutoff is nine days before now including the time of day: a job posted ten
                // days ago is removed, one posted eight days ago stays.
                if (job.Posted < DateTime.Now.AddDays(-9))
                {
                    SavedJobs.Remove(job);
                }
            }

            if (SavedJobs.Count > 0)
            {
                HasSaved = true;
            }
            else
            {
                HasSaved = false;
            }

            string serialized = null;
            using (var ms = new MemoryStream())
            {
                var ser = new DataContractSerializer(typeof(List<SavedJobModel>));
                ser.WriteObject(ms, SavedJobs);
                ms.Seek(0, SeekOrigin.Begin);

                using (var reader = new StreamReader(ms))
                {
                    serialized = reader.ReadToEnd();
                }
            }

            Barrel.Current.Add(key: "SavedJobs", data: serialized,
                expireIn: TimeSpan.Zero);
        }

        private async Task OnItemSelected(SavedJobModel item)
        {
            if (item == null)
                return;

            if (SingleSelect)
            {
                await Application.Current.MainPage.Navigation.PushAsync(
                    new JobDetailPage(item.Id, true));
            }
            else
            {
                // The index lets the flags be flipped on the collection's own element; an
                // unselected job becomes Selected with ShowNormal false, and a second tap reverses
                // both.
                var index = SavedJobs.IndexOf(item);
                SavedJobs[index].Selected = !SavedJobs[index].Selected;
                SavedJobs[index].ShowNormal = !SavedJobs[index].Selected;
            }
        }

        public void ClearSavedJobs()
        {
            // Removes the cache entry itself, so the next load finds no key and shows an empty
            // list.
            Barrel.Current.Empty("SavedJobs");
            SavedJobs.Clear();
            HasSaved = false;
        }

        private async Task TrashSelected()
        {
            // With no saved jobs, multi-select mode is not entered.
            if (SavedJobs.Count > 0)
            {
                SingleSelect = false;
                MultiSelect = true;

                foreach (var savedJob in SavedJobs)
                {
                    savedJob.Selected = false;
                    // In multi-select mode ShowNormal starts true for every job and turns false
                    // only when the job is selected.
                    savedJob.ShowNormal = true;
                }
            }
        }

        private async Task TrashCancelSelected()
        {
            foreach (var savedJob in SavedJobs)
            {
                savedJob.Selected = false;
                savedJob.ShowNormal = false;
            }

            SingleSelect = true;
            MultiSelect = false;
        }

        private async Task DeleteMany()
        {
            // Walks backwards so each removal shifts only items already visited; removing index 3
            // leaves indices 0 to 2 pointing at the same jobs.
            for (var i = SavedJobs.Count - 1; i >= 0; i--)
            {
                if (SavedJobs[i].Selected)
                {
                    // Each call rewrites the whole cache, so deleting n jobs writes it n times.
                    RemoveSavedJob(SavedJobs[i]);
                }
            }

            // After the short delay, the view returns to single-select mode with all flags reset.
            await Task.Delay(100);
            await TrashCancelSelected();
        }

        public async Task Search()
        {
            // The "//" prefix makes this an absolute Shell route to the Search page.
            await Shell.Current.GoToAsync("//Search");
        }
    }
}
