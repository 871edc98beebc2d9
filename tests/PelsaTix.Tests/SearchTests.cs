/*
 * Drives the job-search screens end to end through the running shell, with en-GB set as the
 * culture so that the first search country comes from the device's region. Small helpers wait for
 * a page or popup to be on top, tap views that are bound to gestures, and run a home search by
 * filling the keyword and location entries and clicking the search button. Expected results are
 * computed from Store.Jobs through Recent, which filters by country and a 168-hour window. Tests
 * that change Store.Jobs do so before the search that should see the change. Back pops the shell's
 * navigation stack.
 */
using System;
using System.Globalization;
using System.Linq;
using MonkeyCache.FileStore;
using PelsaTix.Models;
using PelsaTix.ViewModels;
using PelsaTix.Views;
using PelsaTix.Views.Help;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace PelsaTix.Tests
{
    public class SearchTests : AppTest
    {
        // A phone in the UK: the app takes its first search country from the device's region.
        public SearchTests()
        {
            // Sets both the thread's culture and the default for new threads, so work that
            // continues on other threads also sees en-GB.
            CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("en-GB");
            // Clears cached culture data so that RegionInfo.CurrentRegion follows the new culture
            // instead of a value read earlier.
            CultureInfo.CurrentCulture.ClearCachedData();
        }

        // The jobs a search of the country finds with the default "posted in the last 7 days".
        System.Collections.Generic.IEnumerable<JobBoardServer.Job> Recent(string country) => Store.Jobs.Where(j => j.CountryCode == country && j.PostedHoursAgo <= 7 * 24);

        /// <summary>
        /// Starts the app only when none is running, so a test can call this again after Back to
        /// get the home page. It asserts that the shell settles on HomePage before returning it.
        /// </summary>
        HomePage Home()
        {
            if (App == null)
                Start();
            Assert.True(WaitFor(() => Shell?.CurrentPage is HomePage));
            return (HomePage)Shell.CurrentPage;
        }

        /// <summary>
        /// Waits until the shell's current page is a T, failing the test otherwise, and returns
        /// that page cast to T.
        /// </summary>
        T Showing<T>() where T : Page
        {
            Assert.True(WaitFor(() => Shell.CurrentPage is T));
            return (T)Shell.CurrentPage;
        }

        /// <summary>
        /// Enumerates an element and all its logical descendants depth-first, parent before
        /// children. It is used to find frames and grids that have no x:Name.
        /// </summary>
        static System.Collections.Generic.IEnumerable<Element> All(Element e) => new[] { e }.Concat(((IElementController)e).LogicalChildren.SelectMany(All));

        /// <summary>
        /// Fires the view's first gesture recognizer. That recognizer must be a
        /// TapGestureRecognizer, otherwise the cast throws.
        /// </summary>
        static void Tap(View view) => ((TapGestureRecognizer)view.GestureRecognizers[0]).SendTapped(view);

        /// <summary>
        /// Only the topmost entry on the popup stack counts: the method waits until it is a T, then
        /// returns it.
        /// </summary>
        static T Popup<T>() where T : Page
        {
            Assert.True(WaitFor(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is T));
            return (T)(Page)PopupNavigation.Instance.PopupStack.Last();
        }

        /// <summary>
        /// Returns the shown job list's view model only after SearchComplete is set, so Items and
        /// Title already reflect the first page.
        /// </summary>
        JobListViewModel Results()
        {
            var vm = (JobListViewModel)Showing<JobListPage>().BindingContext;
            Assert.True(WaitFor(() => vm.SearchComplete));
            return vm;
        }

        /// <summary>
        /// Fills the entries the way typing would, then clicks Search and returns the loaded
        /// results. An empty string leaves that criterion out.
        /// </summary>
        JobListViewModel Search(HomePage home, string keywords, string location)
        {
            home.FindByName<Entry>("NewKeywords").Text = keywords;
            home.FindByName<Entry>("NewLoc").Text = location;
            ((IButtonController)home.FindByName<Button>("SearchBtn")).SendClicked();
            return Results();
        }

        void Back()
        {
            // Navigation is run through Run rather than called directly, the same way the other
            // page changes in these tests are driven.
            Run(() => Shell.Navigation.PopAsync());
        }

        [Fact]
        public void HomeSearch_ListsTheMatchingJobsWithTheServersCount()
        {
            var results = Search(Home(), "developer", "London");

            // Location must contain "London" with case kept, while "developer" may appear in any
            // case in the title, description or company name.
            var expected = Recent("GBR").Where(j => j.Location.Contains("London")
                && (j.JobTitle + j.JobDescription + j.CompanyName).Contains("developer", StringComparison.OrdinalIgnoreCase)).Select(j => j.JobID);
            // Both ID lists are sorted, so only membership is compared and the server's order does
            // not matter.
            Assert.Equal(expected.OrderBy(id => id), results.Items.Select(i => i.Id).OrderBy(id => id));
            // The " job" prefix matches both "1 job" and "N jobs" titles.
            Assert.StartsWith(expected.Count() + " job", results.Title);
        }

        [Fact]
        public void HomeFilterPopup_ChosenJobTypeNarrowsTheSearch()
        {
            var home = Home();
            var vm = (HomeViewModel)home.BindingContext;
            // The filter option frames have no names, so the JobType frame is found by the
            // SelectableItem it is bound to.
            Tap(All(home).OfType<Frame>().First(f => f.BindingContext is SelectableItem o && o.Id == "JobType"));
            var popup = (MultiItemSelectListViewModel)Popup<MultiItemSelectListPage>().BindingContext;
            // The group in FullList marked IsSelected holds the job-type choices.
            var jobTypes = popup.FullList.Single(g => g.IsSelected).SelectableItems;
            popup.SelectCommand.ExecuteAsync(jobTypes.Single(i => i.Id == "C"));
            popup.OkCommand.ExecuteAsync();
            // The home option's text changes only after OK, so the test waits for "Contract"
            // before searching.
            Assert.True(WaitFor(() => vm.SearchOptions.Single(o => o.Id == "JobType").Text == "Contract"));

            var results = Search(home, "", "");

            // Empty keywords and location leave the job type as the only filter on the recent GBR
            // jobs.
            Assert.Equal(Recent("GBR").Count(j => j.JobType == "C"), results.Items.Count);
        }

        [Fact]
        public void ChangeCountry_SearchesTheChosenCountry()
        {
            var home = Home();
            ((HomeViewModel)home.BindingContext).ChangeCountryCommand.ExecuteAsync();
            var country = (CountryViewModel)Showing<CountryPage>().BindingContext;
            // The country list loads asynchronously and is null until it arrives, so the pick has
            // to wait for it.
            Assert.True(WaitFor(() => country.CountryList != null));
            // Countries are chosen by their three-letter code.
            country.CountrySelectCommand.ExecuteAsync(country.CountryList.Single(c => c.CountryCode3 == "IRL"));
            country.OkCommand.ExecuteAsync();

            var results = Search(Home(), "", "");

            Assert.Equal(Recent("IRL").Count(), results.Items.Count);
            // After returning from the results, the home page's country text must name the newly
            // chosen country.
            Back();
            Assert.Contains("Ireland", ((HomeViewModel)Home().BindingContext).CountryTxt);
        }

        [Fact]
        public void Locate_FillsTheLocationFromTheDevicesPosition()
        {
            var vm = (HomeViewModel)Home().BindingContext;
            vm.GetLocationCommand.ExecuteAsync();
            // The location is filled asynchronously, so the test waits for the expected place
            // name.
            Assert.True(WaitFor(() => vm.Location == "Westminster"));
        }

        [Fact]
        public void ClearSearch_EmptiesTheFields()
        {
            var home = Home();
            var vm = (HomeViewModel)home.BindingContext;
            // Only the entry's text is set here; the assertion below then requires Keywords and
            // the entry to both end as null, not as empty strings.
            home.FindByName<Entry>("NewKeywords").Text = "nurse";
            vm.ClearSearchCommand.ExecuteAsync();
            Assert.True(WaitFor(() => vm.Keywords == null && home.FindByName<Entry>("NewKeywords").Text == null));
        }

        [Fact]
        public void Results_OpenSaveAndMarkViewed()
        {
            var results = Search(Home(), "", "");
            var job = results.Items[0];

            results.SaveJob.ExecuteAsync(job);
            // IsSaved is checked with no wait, right after the save command has started.
            Assert.True(job.IsSaved);
            results.JobTapped.ExecuteAsync(job);
            Showing<JobDetailPage>();
            Back();
            // Viewed is waited for only after coming back from the detail page.
            Assert.True(WaitFor(() => job.Viewed));
            results.UnsaveJob.ExecuteAsync(job);
            Assert.False(job.IsSaved);
        }

        // A job found twice (a later page repeats it), saved from both of its cards, then opened.
        [Fact]
        public void Results_AJobListedTwiceAndSavedFromBoth_ReturnsFromItsPage()
        {
            // Adding the same job object a second time makes the search return two cards with ID
            // 100101.
            Store.Jobs.Add(Store.Jobs.Single(j => j.JobID == "100101"));
            var results = Search(Home(), "", "");
            var job = results.Items.First(j => j.Id == "100101");
            // ToList takes a snapshot, so both copies are saved even if saving touches Items.
            foreach (var copy in results.Items.Where(j => j.Id == "100101").ToList())
                results.SaveJob.ExecuteAsync(copy);

            results.JobTapped.ExecuteAsync(job);
            Showing<JobDetailPage>();
            Back();

            // The first card must still be on a shown list page and be both viewed and saved after
            // the detail page closes.
            Assert.True(WaitFor(() => Shell.CurrentPage is JobListPage && job.Viewed && job.IsSaved));
        }

        [Fact]
        public void ClearAllSavedJobs_AfterAJobWasOpened_ResultsShowNoneSaved()
        {
            var results = Search(Home(), "", "");
            // Single requires exactly one card with this ID in the test's data.
            var saved = results.Items.Single(j => j.Id == "100101");
            results.SaveJob.ExecuteAsync(saved);
            results.JobTapped.ExecuteAsync(results.Items.Single(j => j.Id == "100102"));
            Showing<JobDetailPage>();
            Back();
            Assert.True(WaitFor(() => Shell.CurrentPage is JobListPage && saved.IsSaved));

            // Remembers the search tab so the test can switch back to it after clearing the saved
            // jobs.
            var searchTab = Shell.CurrentItem.CurrentItem;
            Shell.CurrentItem.CurrentItem = Shell.CurrentItem.Items.Single(tab => tab.Title == "Activity");
            Run(((ConnectViewModel)Showing<ConnectPage>().BindingContext).SavedJobsCommand.ExecuteAsync);
            var savedJobs = Showing<SavedJobsPage>();
            Assert.True(WaitFor(() => ((SavedJobsViewModel)savedJobs.BindingContext).SavedJobs.Count == 1));
            // The clear control is the second child of the saved jobs page's title-view grid.
            Tap((View)((Grid)Shell.GetTitleView(savedJobs)).Children[1]);
            // Clearing removes the "SavedJobs" barrel key entirely.
            Assert.True(WaitFor(() => !Barrel.Current.Exists("SavedJobs")));
            Shell.CurrentItem.CurrentItem = searchTab;
            // The cards of the earlier search, still alive under the search tab, must all turn
            // unsaved.
            Assert.True(WaitFor(() => Shell.CurrentPage is JobListPage && results.Items.All(j => !j.IsSaved)));
        }

        [Fact]
        public void Refine_SearchesAgainWithTheChangedCriteria()
        {
            var results = Search(Home(), "", "");
            results.FilterCommand.ExecuteAsync();
            var refine = Showing<SearchPage>();
            var vm = (SearchViewModel)refine.BindingContext;
            Tap(All(refine).OfType<Frame>().First(f => f.BindingContext is SelectableItem o && o.Id == "Ind"));
            var popup = (MultiItemSelectListViewModel)Popup<MultiItemSelectListPage>().BindingContext;
            // The industry ID is read from the store's nurse job rather than written as a literal.
            var healthcare = Store.Jobs.Single(j => j.JobTitle.StartsWith("Registered Nurse")).PrimaryIndustryID;
            popup.SelectCommand.ExecuteAsync(popup.FullList.Single(g => g.IsSelected).SelectableItems.Single(i => i.Id == healthcare));
            popup.OkCommand.ExecuteAsync();
            // Picking a single industry makes the option read "1 industry".
            Assert.True(WaitFor(() => vm.SearchOptions.Single(o => o.Id == "Ind").Text == "1 industry"));
            vm.SearchCommand.ExecuteAsync();

            var refined = Results();

            // Refining produces a new results view model, not the reused old one.
            Assert.NotSame(results, refined);
            // A job matches if the chosen industry is either its primary or its secondary
            // industry.
            Assert.Equal(Recent("GBR").Count(j => j.PrimaryIndustryID == healthcare || j.SecondaryIndustryID == healthcare), refined.Items.Count);

            Run(() => Shell.Navigation.PopToRootAsync());
            var home = (HomeViewModel)Home().BindingContext;
            // After popping to the root, the home page shows the refined industry, so the changed
            // criteria carry back.
            Assert.True(WaitFor(() => home.IndustryTxt == "1 industry"));
        }

        // Shell builds a routed page with its parameterless constructor: a search with no criteria.
        [Fact]
        public void SearchRoute_ShowsAnEmptyRefineSearch()
        {
            Home();
            // The page is reached by route name only, with no criteria passed.
            Run(() => Shell.GoToAsync("SearchPage"));
            var vm = (SearchViewModel)Showing<SearchPage>().BindingContext;
            Assert.Null(vm.Search.Keywords);
        }

        [Fact]
        public void History_KeepsEachSearchNewestFirstAndRunsItAgain()
        {
            Search(Home(), "nurse", "");
            Back();
            Search(Home(), "engineer", "");
            Back();
            var home = Home();
            var vm = (HomeViewModel)home.BindingContext;
            Grid card = null;
            // The captured card is the first tappable grid bound to a history entry. The wait
            // holds until that card is the newer "engineer" search, and the assignment inside the
            // lambda keeps the grid for the tap.
            Assert.True(WaitFor(() => (card = All(home).OfType<Grid>().FirstOrDefault(g => g.BindingContext is SearchHistoryModel && g.GestureRecognizers.Count > 0))?.BindingContext is SearchHistoryModel { Keywords: "engineer" }));
            Tap(card);
            // Tapping the card reruns the engineer search; the expected count uses a title match
            // with case kept.
            Assert.Equal(Recent("GBR").Count(j => j.JobTitle.Contains("Engineer")), Results().Items.Count);
            Back();

            vm.ViewAllHistoryCommand.ExecuteAsync();
            var history = (SearchHistoryViewModel)Showing<SearchHistoryPage>().BindingContext;
            Assert.True(WaitFor(() => !history.IsBusy));
            // The history lists newest first, and index 1 is therefore the nurse search.
            Assert.Equal(new[] { "engineer", "nurse" }, history.SearchHistory.Select(h => h.Keywords));
            history.SearchSelectCommand.ExecuteAsync(history.SearchHistory[1]);

            Assert.Equal("Registered Nurse - Surgical Ward", Assert.Single(Results().Items).Title);
        }

        [Fact]
        public void History_SaveOpensAddSavedSearchAndClearEmptiesIt()
        {
            Search(Home(), "nurse", "");
            Back();
            ((HomeViewModel)Home().BindingContext).ViewAllHistoryCommand.ExecuteAsync();
            var page = Showing<SearchHistoryPage>();
            var history = (SearchHistoryViewModel)page.BindingContext;
            // A single search produces exactly one history entry.
            Assert.True(WaitFor(() => history.SearchHistory.Count == 1));

            // Saving a history entry opens AddSavedSearchPage, which Back then closes.
            history.SearchSaveCommand.ExecuteAsync(history.SearchHistory[0]);
            Showing<AddSavedSearchPage>();
            Back();
            // The clear control is the second child of the history page's title-view grid.
            var clear = (StackLayout)((Grid)Shell.GetTitleView(Showing<SearchHistoryPage>())).Children[1];
            ((TapGestureRecognizer)clear.GestureRecognizers[0]).SendTapped(clear);

            Assert.True(WaitFor(() => !history.HasHistory));
            // After clearing, the "SearchHistory" key is either gone or holds null.
            Assert.False(Barrel.Current.Exists("SearchHistory") && Barrel.Current.Get<string>("SearchHistory") != null);
        }

        [Fact]
        public void EmptySearch_ListsEveryJobOfTheCountry()
        {
            var results = Search(Home(), "", "");
            // Compares the total that the server reports, which does not depend on how many items
            // the first page holds.
            Assert.Equal(Recent("GBR").Count(), results.SearchResult.Config.JobCount);
        }

        // The service's dates are Gregorian whatever calendar the phone's language uses.
        [Fact]
        public void EmptySearch_OnAThaiPhone_ShowsHowLongAgoEachJobWasPosted()
        {
            var home = Home();
            // Keeps the test's culture so it can be restored afterwards.
            var phone = CultureInfo.CurrentCulture;
            // th-TH uses the Thai Buddhist calendar by default, which counts years 543 ahead of
            // the Gregorian calendar.
            CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("th-TH");
            try
            {
                var results = Search(home, "", "");
                var job = results.Items.Single(j => j.Id == "100101");
                // The card and the detail page show the age relative to now, so any shift of the
                // year would change both.
                Assert.Equal("3h", job.PostedString);
                results.JobTapped.ExecuteAsync(job);
                var detail = Showing<JobDetailPage>();
                Assert.True(WaitFor(() => detail.FindByName<Label>("posted").Text == "Today"));
            }
            finally
            {
                // Restored in finally, so the Thai culture is reset even when an assertion fails.
                CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = phone;
            }
        }

        [Fact]
        public void NoMatch_ShowsTheNoJobsView()
        {
            var results = Search(Home(), "astronaut", "");
            Assert.Empty(results.Items);
            // HasResults being false is what the no-jobs view depends on.
            Assert.False(results.HasResults);
            Assert.StartsWith("0 jobs", results.Title);
        }

        [Fact]
        public void FailedSearch_ShowsNoJobsAndTheFailureMessage()
        {
            // The null entry in the store is what makes this search fail.
            Store.Jobs.Add(null);
            var results = Search(Home(), "nurse", "");
            // The failure popup's content is a Frame that wraps a Label.
            Assert.Equal("Failed to retrieve search", ((Label)((Frame)Popup<Rg.Plugins.Popup.Pages.PopupPage>().Content).Content).Text);
            Assert.Empty(results.Items);
            Assert.StartsWith("0 jobs", results.Title);
        }

        // 60 more jobs in Leeds: a search there has two pages of 50.
        void SixtyMoreInLeeds()
        {
            // Every copy is made from the first Leeds job, so all of them match a Leeds search.
            var template = Store.Jobs.First(j => j.Location == "Leeds");
            for (int i = 0; i < 60; i++)
            {
                var job = template.Copy();
                // IDs run from "900000" to "900059"; for example, i = 7 gives "900007".
                job.JobID = "9" + i.ToString("00000");
                Store.Jobs.Add(job);
            }
        }

        [Fact]
        public void Scroll_LoadsTheNextPagesUpToTheLast()
        {
            SixtyMoreInLeeds();
            var home = Home();
            // The threads that change the list the page shows, from the page's push on.
            var threads = new System.Collections.Generic.List<int>();
            // Subscribes before the page exists, so the new page's view model is hooked as soon as
            // it is pushed.
            Shell.DescendantAdded += (s, e) =>
            {
                // Records the thread for each change of Items or HasResults.
                if (e.Element is JobListPage page)
                    ((System.ComponentModel.INotifyPropertyChanged)page.BindingContext).PropertyChanged += (o, a) => { if (a.PropertyName == nameof(JobListViewModel.Items) || a.PropertyName == nameof(JobListViewModel.HasResults)) threads.Add(Environment.CurrentManagedThreadId); };
            };
            lock (Store) // the server answers once the page is shown
            {
                home.FindByName<Entry>("NewLoc").Text = "Leeds";
                ((IButtonController)home.FindByName<Button>("SearchBtn")).SendClicked();
                // Waiting for the page happens while the lock is held, so the page is on top
                // before the server can answer.
                Showing<JobListPage>();
            }
            var results = Results();
            // The first page holds 50 of the Leeds jobs.
            Assert.Equal(50, results.Items.Count);
            results.Items.CollectionChanged += (o, a) => threads.Add(Environment.CurrentManagedThreadId);

            results.LoadItemsCommand.ExecuteAsync();
            // The second page brings the rest: 50 + 12 = 62 Leeds jobs in all.
            Assert.True(WaitFor(() => results.Items.Count == 62));
            // The last item carries LastJob once the final page has arrived.
            Assert.True(results.Items.Last().LastJob);
            // A further load after the last page must add nothing, and Pump gives it time to try.
            results.LoadItemsCommand.ExecuteAsync();
            Pump(200);
            Assert.Equal(62, results.Items.Count);
            Assert.NotEmpty(threads);
            // Every recorded change must have happened on the test's own thread.
            Assert.All(threads, id => Assert.Equal(Environment.CurrentManagedThreadId, id));
        }

        [Fact]
        public void Scroll_AfterAFailedPage_LoadsThatPageAgain()
        {
            SixtyMoreInLeeds();
            var results = Search(Home(), "", "Leeds");
            // The null job is added after the first page loaded, so only the next page fails.
            Store.Jobs.Add(null);
            results.LoadItemsCommand.ExecuteAsync();
            Assert.True(WaitFor(() => Toasts.Contains("Failed to retrieve search") && !results.Searching));
            // Removing the null job lets the retry succeed.
            Store.Jobs.Remove(null);

            results.LoadItemsCommand.ExecuteAsync();

            // Exactly 62 means the failed page was loaded once, not skipped and not added twice.
            Assert.True(WaitFor(() => results.Items.Count == 62));
        }

        [Fact]
        public void Scroll_AfterATapWithNoJob_LoadsTheNextPage()
        {
            SixtyMoreInLeeds();
            var results = Search(Home(), "", "Leeds");

            // A tap with no job must not stop the paging that follows.
            results.JobTapped.ExecuteAsync(null);
            results.LoadItemsCommand.ExecuteAsync();

            Assert.True(WaitFor(() => results.Items.Count == 62));
        }

        [Fact]
        public void SavedJob_ShowsAsSavedOnALaterPage()
        {
            SixtyMoreInLeeds();
            var results = Search(Home(), "", "Leeds");
            results.LoadItemsCommand.ExecuteAsync();
            Assert.True(WaitFor(() => results.Items.Count == 62));
            // Index 55 lies on the second page, after the first 50.
            results.SaveJob.ExecuteAsync(results.Items[55]);
            Back();

            results = Search(Home(), "", "Leeds");
            results.LoadItemsCommand.ExecuteAsync();
            Assert.True(WaitFor(() => results.Items.Count == 62));
            // The save is shown on a fresh results view model, from a new search, once the second
            // page has loaded again.
            Assert.True(results.Items[55].IsSaved);
        }

        [Fact]
        public void History_RepeatedSearchIsKeptOnce()
        {
            Search(Home(), "nurse", "");
            Back();
            Search(Home(), "nurse", "");
            Back();
            var vm = (HomeViewModel)Home().BindingContext;
            vm.ViewAllHistoryCommand.ExecuteAsync();
            var history = (SearchHistoryViewModel)Showing<SearchHistoryPage>().BindingContext;
            // Waits until loading has finished and at least one entry exists before counting.
            Assert.True(WaitFor(() => !history.IsBusy && history.HasHistory));
            Assert.Single(history.SearchHistory);
        }
    }
}
