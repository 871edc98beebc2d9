/*
 * Drives the app's saved-search screens end to end, through the shell, the page view models and a
 * server whose data the tests seed and read directly from Store. SignIn starts the app, hooks
 * popup recording and sets the shared connect field, so every test signs in, directly or via
 * OpenList, before using connect or the Activity pages. Choose and Sort drive a popup in the same
 * order: start the command without awaiting it, let the popup appear, act on the topmost popup,
 * press OK, then await the original command. Changes to Store are made under lock (Store), the
 * object one test holds to delay the server's answers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JobBoardServer;
using MvvmHelpers.Commands;
using PelsaTix.Models;
using PelsaTix.ViewModels;
using PelsaTix.Views;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace PelsaTix.Tests
{
    public class SavedSearchTests : AppTest
    {
        /// <summary>
        /// Default account for sign-in and the email that Saved and Seed use, so seeded searches
        /// belong to the signed-in user.
        /// </summary>
        const string User = "user@example.com";

        /// <summary>
        /// Filled by the Pushed handler that SignIn adds, so only popups shown after that point are
        /// recorded; tests look for message texts in it.
        /// </summary>
        readonly List<string> popups = new List<string>();

        /// <summary>
        /// Set by SignIn and null before it; later steps reach the saved searches, alerts and
        /// history pages through its commands.
        /// </summary>
        ConnectViewModel connect;

        // Starts the app and signs in from the Activity tab's login page.
        void SignIn(string email = User, string password = "Secret1!")
        {
            Start();
            // A popup whose content is a Frame holding a Label records that label's text, for
            // example "Failed to save the search"; any other popup records its page type name
            // instead.
            PopupNavigation.Instance.Pushed += (s, e) => popups.Add((e.Page.Content as Frame)?.Content is Label l ? l.Text : e.Page.GetType().Name);
            Assert.True(WaitFor(() => Shell?.CurrentPage is HomePage));
            // Switches tabs by title; Single throws if there is no "Activity" tab or more than
            // one.
            Shell.CurrentItem.CurrentItem = Shell.CurrentItem.Items.Single(tab => tab.Title == "Activity");
            Assert.True(WaitFor(() => Shell.CurrentPage is ConnectPage));
            connect = (ConnectViewModel)Shell.CurrentPage.BindingContext;
            // The connect page's login command only leads to LoginPage; the credentials are
            // entered there.
            Run(() => connect.LoginCommand.ExecuteAsync());
            Assert.True(WaitFor(() => Shell.CurrentPage is LoginPage));
            var login = (LoginViewModel)Shell.CurrentPage.BindingContext;
            login.Email = email;
            login.Password = password;
            Run(() => login.LoginCommand.ExecuteAsync());
            // Waits for both the return to ConnectPage and LoggedIn, so callers never act before
            // the login round trip has finished.
            Assert.True(WaitFor(() => Shell.CurrentPage is ConnectPage && connect.LoggedIn));
        }

        // Signs in and opens the saved-search list from the Activity tab (the alerts tab when showNormal is false).
        SavedSearchesViewModel OpenList(bool showNormal = true, string email = User, string password = "Secret1!")
        {
            SignIn(email, password);
            // Both commands open the same page type; NotifCommand opens it with ShowNormal false,
            // the alerts view.
            Run(() => (showNormal ? connect.SavedSearchesCustomCommand : connect.NotifCommand).ExecuteAsync());
            Assert.True(WaitFor(() => Shell.CurrentPage is SavedSearchesCustomTab));
            var list = (SavedSearchesViewModel)Shell.CurrentPage.BindingContext;
            // Waiting for IsBusy to clear means the lists are loaded before any test reads them.
            Assert.True(WaitFor(() => !list.IsBusy));
            return list;
        }

        /// <summary>
        /// Runs a navigation command and returns the new page; the cast cannot fail because the
        /// assertion throws first if the page never becomes T.
        /// </summary>
        T Open<T>(Func<Task> command) where T : Page
        {
            Run(command);
            Assert.True(WaitFor(() => Shell.CurrentPage is T));
            return (T)Shell.CurrentPage;
        }

        // Taps a search option pill, chooses one row of that list in the popup and presses OK.
        void Choose(AsyncCommand<SelectableItem> optionTapped, IEnumerable<SelectableItem> options, MultiItemSelectListViewModel.EnumListType type, string id)
        {
            // The tap command is not awaited because it stays pending while the popup is open. The
            // 50 ms delay lets the popup be pushed before PopupStack.Last reads it. OK closes it,
            // and awaiting choosing last means the choice has reached the page before Run returns.
            Run(async () =>
            {
                // Option pills are matched by an Id equal to the enum's name, so EnumListType.Prox
                // finds the pill with Id "Prox".
                var choosing = optionTapped.ExecuteAsync(options.Single(o => o.Id == type.ToString()));
                await Task.Delay(50);
                var popup = (MultiItemSelectListViewModel)PopupNavigation.Instance.PopupStack.Last().BindingContext;
                // Picks the list of the given type in FullList, then the row with the given Id,
                // for example "10" under Prox; Single throws if either is missing.
                await popup.SelectCommand.ExecuteAsync(popup.FullList.Single(l => l.ListType == type).SelectableItems.Single(i => i.Id == id));
                await popup.OkCommand.ExecuteAsync();
                await choosing;
            });
        }

        /// <summary>
        /// Reads the server's store directly and returns a snapshot list of one account's searches.
        /// </summary>
        List<JobBoardServer.SavedSearch> Saved(string email = User) => Store.SavedSearches.Where(s => s.Email == email).ToList();

        /// <summary>
        /// frequency follows the mapping the Theory test shows: 0 for None, 1 for Daily, 100 for
        /// Instant. A nonzero features value brings up the features message on edit instead of the
        /// edit page.
        /// </summary>
        void Seed(string name, int frequency, DateTime created, int features = 0)
        {
            lock (Store)
                Store.SavedSearches.Add(new JobBoardServer.SavedSearch
                {
                    Email = User,
                    Item = new SavedSearchItem { SearchID = name, SearchName = name, EmailFrequency = frequency, CreatedDate = created, Features = features, Query = new JobSearchQuery { Days = "7" } }
                });
        }

        [Fact]
        public void List_ShowsAllSearchesAndThoseWithAlerts()
        {
            // Frequency 0 means no alert, so Nurses should appear only in the full list, not among
            // the alerts.
            Seed("Nurses", 0, DateTime.Now);
            var list = OpenList(showNormal: false);

            Assert.False(list.ShowNormal);
            // The newest search comes first by default: Nurses, created now, precedes the
            // account's existing "Developer jobs".
            Assert.Equal(new[] { "Nurses", "Developer jobs" }, list.SavedSearches.Select(s => s.SearchName));
            Assert.Equal(new[] { "Developer jobs" }, list.SavedSearchesNotifs.Select(s => s.SearchName));
            // TabCommand switches from the alerts view back to the full list.
            Run(() => list.TabCommand.ExecuteAsync());
            Assert.True(list.ShowNormal);
        }

        [Fact]
        public void List_WithNoSearches_ShowsTheEmptyView()
        {
            // Signs in as an account with no saved searches; the test pins both empty flags at
            // false even though the list is empty.
            var list = OpenList(email: "sam.taylor@example.org", password: "Hunter22");

            Assert.Empty(list.SavedSearches);
            Assert.False(list.EmptyList);
            Assert.False(list.EmptyNotifList);
        }

        [Fact]
        public void Run_ShowsTheStoredQuerysJobs_SavesAndUnsaves_OpensAJob()
        {
            var list = OpenList();
            // Single works because the default account holds exactly one saved search here.
            var page = Open<SavedSearchJobListPage>(() => list.SavedSearchSelectCommand.ExecuteAsync(list.SavedSearches.Single()));
            var run = (SavedSearchesJobListViewModel)page.BindingContext;
            Assert.True(WaitFor(() => run.SearchComplete));

            // The stored query: "developer", GBR, industry 01, last 7 days, latest first.
            Assert.Equal(new[] { "100101", "100102" }, run.Items.Select(j => j.Id));
            Assert.Equal("Developer jobs", run.Title);

            // Saving Items[1] and Items[0] and then unsaving Items[1] checks that unsaving changes
            // only its own card: (true, false).
            Run(() => run.SaveJob.ExecuteAsync(run.Items[1]));
            Run(() => run.SaveJob.ExecuteAsync(run.Items[0]));
            Run(() => run.UnsaveJob.ExecuteAsync(run.Items[1]));
            Assert.Equal((true, false), (run.Items[0].IsSaved, run.Items[1].IsSaved));
            Open<JobDetailPage>(() => run.JobTapped.ExecuteAsync(run.Items[0]));
        }

        // The same job twice in the results, each card saved: returning from a job still marks it saved.
        [Fact]
        public void Run_AJobListedTwiceAndSavedFromBoth_ReturnsFromItsPage()
        {
            // Adds the same job object a second time, so the stored query returns 100101 twice.
            lock (Store)
                Store.Jobs.Add(Store.Jobs.Single(j => j.JobID == "100101"));
            var list = OpenList();
            var page = Open<SavedSearchJobListPage>(() => list.SavedSearchSelectCommand.ExecuteAsync(list.SavedSearches.Single()));
            var run = (SavedSearchesJobListViewModel)page.BindingContext;
            Assert.True(WaitFor(() => run.SearchComplete));
            // ToList takes a snapshot so saving can change Items without breaking this loop.
            foreach (var copy in run.Items.Where(j => j.Id == "100101").ToList())
                Run(() => run.SaveJob.ExecuteAsync(copy));

            Open<JobDetailPage>(() => run.JobTapped.ExecuteAsync(run.Items[0]));
            Run(() => Shell.Navigation.PopAsync());

            // After popping back, the first card must be both marked Viewed and still saved.
            Assert.True(WaitFor(() => Shell.CurrentPage == page && run.Items[0].Viewed && run.Items[0].IsSaved));
        }

        [Fact]
        public void Add_FromTheList_StoresTheSearchWithThePopupsChoiceAndItsAlert()
        {
            var list = OpenList();
            var page = Open<AddSavedSearchPage>(() => list.AddCommand.ExecuteAsync());
            var add = (AddSavedSearchViewModel)page.BindingContext;
            // Text goes into the page's named Entry controls rather than onto the view model, as a
            // user would type it.
            page.FindByName<Entry>("NewSearchName").Text = "Nursing";
            page.FindByName<Entry>("NewKeywords").Text = "nurse";

            // Choosing "10" under Prox shows up as Proximity 10 in the stored query checked below.
            Choose(add.SearchOptionTapped, add.SearchOptions, MultiItemSelectListViewModel.EnumListType.Prox, "10");
            Run(() => add.EmailSelectCommand.ExecuteAsync(add.EmailAlertList.Single(i => i.Text == "Daily")));
            Run(() => add.AddSearchCommand.ExecuteAsync());

            // AlertCount 50 comes with a Daily alert; the Theory test shows None storing 0.
            Assert.True(WaitFor(() => Saved().Any(s => s.Item.SearchName == "Nursing" && s.AlertCount == 50)));
            var stored = Saved().Single(s => s.Item.SearchName == "Nursing").Item;
            // Keywords, the proximity from the popup, and EmailFrequency 1 for Daily.
            Assert.Equal(("nurse", 10, 1), (stored.Query.KeywordQuery, stored.Query.Proximity, stored.EmailFrequency));
            Assert.True(WaitFor(() => Shell.CurrentPage is SavedSearchesCustomTab));
        }

        [Fact]
        public void Run_PagesByFifty_AndLoadsTheNextPageAtTheEndOfTheList()
        {
            // Adds 55 copies of the first job; i.ToString("000") pads the number, so IDs run from
            // "9001" to "9055". With the query's two matching jobs that makes 57 results: a first
            // page of 50, then 7.
            lock (Store)
                Store.Jobs.AddRange(Enumerable.Range(1, 55).Select(i => { var j = Store.Jobs[0].Copy(); j.JobID = "9" + i.ToString("000"); return j; }));
            var list = OpenList();
            // The threads that change the list the page shows, from the page's push on.
            var threads = new List<int>();
            // Subscribing when the page is added to the shell catches property changes made before
            // Open returns.
            Shell.DescendantAdded += (s, e) =>
            {
                if (e.Element is SavedSearchJobListPage added)
                    ((System.ComponentModel.INotifyPropertyChanged)added.BindingContext).PropertyChanged += (o, a) => { if (a.PropertyName == nameof(SavedSearchesJobListViewModel.Items) || a.PropertyName == nameof(SavedSearchesJobListViewModel.HasResults)) threads.Add(Environment.CurrentManagedThreadId); };
            };
            SavedSearchesJobListViewModel run;
            // Holding the lock keeps the server from answering until the page is shown, so the
            // handler above is attached before any results arrive.
            lock (Store) // the server answers once the page is shown
                run = (SavedSearchesJobListViewModel)Open<SavedSearchJobListPage>(() => list.SavedSearchSelectCommand.ExecuteAsync(list.SavedSearches.Single())).BindingContext;
            Assert.True(WaitFor(() => run.SearchComplete));
            // First page holds 50 items while the subtitle counts all 57 matches.
            Assert.Equal((50, "57 jobs found"), (run.Items.Count, run.Subtitle));
            // Also records collection changes made while the second page loads.
            run.Items.CollectionChanged += (o, a) => threads.Add(Environment.CurrentManagedThreadId);

            Run(() => run.LoadItemsCommand.ExecuteAsync());
            Assert.True(WaitFor(() => run.Items.Count == 57 && !run.Searching));
            // LastJob marks the final card once all 57 are loaded.
            Assert.True(run.Items.Last().LastJob);
            Assert.NotEmpty(threads);
            // Every recorded change must come from the thread the test runs on; NotEmpty above
            // keeps this from passing on an empty list.
            Assert.All(threads, id => Assert.Equal(Environment.CurrentManagedThreadId, id));
        }

        [Fact]
        public void Run_ServerFails_SaysSoAndLeaves()
        {
            var list = OpenList();
            // A null job makes the server fail the search; it is added after OpenList so the list
            // itself still loads.
            lock (Store)
                Store.Jobs.Add(null);

            Open<SavedSearchJobListPage>(() => list.SavedSearchSelectCommand.ExecuteAsync(list.SavedSearches.Single()));

            Assert.True(WaitFor(() => popups.Contains("Failed to get Search results")));
            Assert.True(WaitFor(() => Shell.CurrentPage is SavedSearchesCustomTab));
            // Keeps processing for 200 ms after leaving, so late work from the failed search still
            // runs inside the test.
            Pump(200);
        }

        [Fact]
        public void AddFromSearchHistory_WithADailyAlert_IsListedUnderAlertsAndRunsLikeTheSearch()
        {
            SignIn();
            // A keyword search run from the Search tab becomes the one entry in search history.
            Shell.CurrentItem.CurrentItem = Shell.CurrentItem.Items.Single(tab => tab.Title == "Search");
            Assert.True(WaitFor(() => Shell.CurrentPage is HomePage));
            var home = (HomeViewModel)Shell.CurrentPage.BindingContext;
            home.Keywords = "developer";
            var search = (JobListViewModel)Open<JobListPage>(() => home.SearchCommand.ExecuteAsync()).BindingContext;
            Assert.True(WaitFor(() => search.SearchComplete));
            // The result IDs are kept to compare with the saved search's run at the end.
            var found = search.Items.Select(j => j.Id).ToList();

            Shell.CurrentItem.CurrentItem = Shell.CurrentItem.Items.Single(tab => tab.Title == "Activity");
            var history = (SearchHistoryViewModel)Open<SearchHistoryPage>(() => connect.SearchHistoryCommand.ExecuteAsync()).BindingContext;
            Assert.True(WaitFor(() => history.SearchHistory.Count == 1));
            var page = Open<AddSavedSearchPage>(() => history.SearchSaveCommand.ExecuteAsync(history.SearchHistory[0]));
            var add = (AddSavedSearchViewModel)page.BindingContext;
            // The add page opened from history starts with that search's keywords.
            Assert.Equal("developer", page.FindByName<Entry>("NewKeywords").Text);
            page.FindByName<Entry>("NewSearchName").Text = "Developers";
            Run(() => add.EmailSelectCommand.ExecuteAsync(add.EmailAlertList.Single(i => i.Text == "Daily")));
            Run(() => add.AddSearchCommand.ExecuteAsync());
            // Saving from history returns to the history page, not to the saved-search list.
            Assert.True(WaitFor(() => Shell.CurrentPage is SearchHistoryPage));

            Run(() => Shell.Navigation.PopAsync());
            // NotifCommand opens the alerts view, where a Daily search must be listed.
            Run(() => connect.NotifCommand.ExecuteAsync());
            Assert.True(WaitFor(() => Shell.CurrentPage is SavedSearchesCustomTab));
            var list = (SavedSearchesViewModel)Shell.CurrentPage.BindingContext;
            Assert.True(WaitFor(() => !list.IsBusy));
            var saved = list.SavedSearchesNotifs.Single(s => s.SearchName == "Developers");
            Assert.Equal(1, saved.EmailFrequency);
            var run = (SavedSearchesJobListViewModel)Open<SavedSearchJobListPage>(() => list.SavedSearchSelectCommand.ExecuteAsync(saved)).BindingContext;
            Assert.True(WaitFor(() => run.SearchComplete));
            // The saved search returns the same jobs in the same order as the original search.
            Assert.Equal(found, run.Items.Select(j => j.Id));
        }

        [Fact]
        public void Edit_LoadsTheSearch_StoresNewKeywordsAndAlert()
        {
            var list = OpenList();
            // The threads that change the options the page shows, from the page's push on.
            var threads = new List<int>();
            // Same thread check as the paging test, here on the edit page's options collection.
            Shell.DescendantAdded += (s, e) =>
            {
                if (e.Element is EditSavedSearchPage added)
                    ((EditSavedSearchViewModel)added.BindingContext).SearchOptions.CollectionChanged += (o, a) => threads.Add(Environment.CurrentManagedThreadId);
            };
            var page = Open<EditSavedSearchPage>(() => list.SavedSearchEdit.ExecuteAsync(list.SavedSearches.Single()));
            var edit = (EditSavedSearchViewModel)page.BindingContext;
            // Requiring at least one recorded change keeps Assert.All below from passing on an
            // empty list.
            Assert.True(WaitFor(() => edit.SearchOptions.Count == 5 && threads.Count > 0));
            Assert.All(threads, id => Assert.Equal(Environment.CurrentManagedThreadId, id));
            Assert.Equal("developer", page.FindByName<Entry>("NewKeywords").Text);

            page.FindByName<Entry>("NewKeywords").Text = "engineer";
            // Choosing "3" under Posted replaces the stored query's Days value of "7".
            Choose(edit.SearchOptionTapped, edit.SearchOptions, MultiItemSelectListViewModel.EnumListType.Posted, "3");
            // Instant is stored as EmailFrequency 100, as checked below.
            Run(() => edit.EmailAlertTapped.ExecuteAsync(edit.EmailAlertList.Single(i => i.Text == "Instant")));
            Run(() => edit.EditSearchCommand.ExecuteAsync());

            Assert.True(WaitFor(() => Saved().Single().Item.Query.KeywordQuery == "engineer"));
            Assert.Equal((100, "3"), (Saved().Single().Item.EmailFrequency, Saved().Single().Item.Query.Days));
            Assert.True(WaitFor(() => Shell.CurrentPage is SavedSearchesCustomTab));
        }

        [Fact]
        public void Edit_NotSaved_SaysSo()
        {
            var list = OpenList();
            var page = Open<EditSavedSearchPage>(() => list.SavedSearchEdit.ExecuteAsync(list.SavedSearches.Single()));
            var edit = (EditSavedSearchViewModel)page.BindingContext;
            Assert.True(WaitFor(() => edit.SearchOptions.Count == 5));
            page.FindByName<Entry>("NewKeywords").Text = "engineer";
            // Stops the server only after the options have loaded, so only the save request fails.
            Task.Run(() => Server.StopAsync()).Wait();

            Run(() => edit.EditSearchCommand.ExecuteAsync());

            Assert.True(WaitFor(() => popups.Contains("Failed to save the search changes")));
        }

        [Fact]
        public void Edit_ASearchWithFeatures_ShowsTheMessageInsteadOfThePage()
        {
            // A nonzero features value is what brings up the message on edit.
            Seed("Featured", 0, DateTime.Now, features: 2);
            var list = OpenList();

            Run(() => list.SavedSearchEdit.ExecuteAsync(list.SavedSearches.Single(s => s.SearchName == "Featured")));

            Assert.True(WaitFor(() => popups.Any(p => p.StartsWith("Search contains features"))));
            // The edit page is never pushed; the list stays current.
            Assert.IsType<SavedSearchesCustomTab>(Shell.CurrentPage);
        }

        [Fact]
        public void DeleteOne_BySwipe_RemovesItOnTheServer()
        {
            var list = OpenList();

            // Deletes the account's one search; the test pins EmptyList at false afterwards.
            Run(() => list.SavedSearchDelete.ExecuteAsync(list.SavedSearches.Single()));

            Assert.Empty(Saved());
            Assert.False(list.EmptyList);
        }

        [Fact]
        public void DeleteSeveral_ByMultiSelect_RemovesTheChosenOnTheServer()
        {
            Seed("Nurses", 0, DateTime.Now);
            var list = OpenList();
            // Finds the Select and Delete buttons by walking the page's Grid, its StackLayouts and
            // their Buttons; the casts throw if that layout changes.
            var buttons = ((Grid)((ContentPage)Shell.CurrentPage).Content).Children.OfType<StackLayout>().SelectMany(b => b.Children.OfType<Button>()).ToList();

            Run(() => ((AsyncCommand)buttons.Single(b => b.Text == "Select").Command).ExecuteAsync());
            // In multi-select mode this command selects each search rather than running it, as the
            // empty store after Delete shows.
            foreach (var item in list.SavedSearches.ToList())
                Run(() => list.SavedSearchSelectCommand.ExecuteAsync(item));
            Run(() => ((AsyncCommand)buttons.Single(b => b.Text == "Delete").Command).ExecuteAsync());

            Assert.Empty(Saved());
            // Deleting returns the list to single-select mode.
            Assert.True(list.SingleSelect);
            Assert.False(list.EmptyList);
        }

        [Fact]
        public void AddWithoutAName_IsNotSaved_AndOnlyThenSaysANameIsRequired()
        {
            var list = OpenList();
            var page = Open<AddSavedSearchPage>(() => list.AddCommand.ExecuteAsync());
            var add = (AddSavedSearchViewModel)page.BindingContext;
            // A name of only spaces still counts as valid until the add is attempted.
            page.FindByName<Entry>("NewSearchName").Text = "   ";
            Assert.True(add.SearchNameValid);

            Run(() => add.AddSearchCommand.ExecuteAsync());
            // Gives any save 1.5 s to happen, so Assert.Single shows nothing was added beside the
            // existing search.
            Pump(1500);

            Assert.Single(Saved());
            Assert.False(add.SearchNameValid);
            Assert.Same(page, Shell.CurrentPage);
        }

        [Fact]
        public void Add_RefusedByTheServer_StoresNothingSaysSoAndTheListStopsLoading()
        {
            var list = OpenList();
            var page = Open<AddSavedSearchPage>(() => list.AddCommand.ExecuteAsync());
            page.FindByName<Entry>("NewSearchName").Text = "Refused";
            // Clearing the sessions after the page is open makes the add request fail, which the
            // popup below confirms.
            lock (Store)
                Store.Sessions.Clear();

            Run(() => ((AddSavedSearchViewModel)page.BindingContext).AddSearchCommand.ExecuteAsync());

            // The app returns to the list even when the save fails.
            Assert.True(WaitFor(() => Shell.CurrentPage is SavedSearchesCustomTab));
            Assert.DoesNotContain(Saved(), s => s.Item.SearchName == "Refused");
            Assert.True(WaitFor(() => !list.IsBusy));
            Assert.True(WaitFor(() => popups.Contains("Failed to save the search")));
        }

        /// <summary>
        /// Each row pairs an alert choice with the EmailFrequency and AlertCount the server should
        /// store.
        /// </summary>
        [Theory]
        [InlineData("None", 0, 0)]
        [InlineData("Instant", 100, 50)]
        [InlineData("Daily", 1, 50)]
        public void Add_SendsEachAlertSettingAsTheCodeSendsIt(string alert, int frequency, int alertCount)
        {
            var list = OpenList();
            var page = Open<AddSavedSearchPage>(() => list.AddCommand.ExecuteAsync());
            var add = (AddSavedSearchViewModel)page.BindingContext;
            // The alert's text is used as the search name, so each row's search can be found by
            // it.
            page.FindByName<Entry>("NewSearchName").Text = alert;

            Run(() => add.EmailSelectCommand.ExecuteAsync(add.EmailAlertList.Single(i => i.Text == alert)));
            Run(() => add.AddSearchCommand.ExecuteAsync());

            Assert.True(WaitFor(() => Shell.CurrentPage is SavedSearchesCustomTab));
            // Lets remaining work finish before reading the store once.
            Pump(500);
            var stored = Saved().Single(s => s.Item.SearchName == alert);
            Assert.Equal((frequency, alertCount), (stored.Item.EmailFrequency, stored.AlertCount));
        }

        [Fact]
        public void Run_ASearchThatNoLongerExists_SendsBadssIDOnceAndLeaves()
        {
            var sent = 0;
            // Subscribing before Start counts a message sent during startup.
            MessagingCenter.Subscribe<object, string>(this, "BadssID", (o, m) => sent++);
            Start("gone");
            PopupNavigation.Instance.Pushed += (s, e) => popups.Add((e.Page.Content as Frame)?.Content is Label l ? l.Text : e.Page.GetType().Name);

            Assert.True(WaitFor(() => sent > 0));
            Assert.True(WaitFor(() => popups.Contains("Failed to get Saved Search. Please check that you're logged in.")));
            // Checked after the popup appears, so a second send during the failure would be
            // caught.
            Assert.Equal(1, sent);
            Assert.IsType<HomePage>(Shell.CurrentPage);
        }

        [Fact]
        public void Sort_ByNameAndByDate_ReordersBothLists()
        {
            // Alpha is 30 days old with an Instant alert; Beta is new with no alert.
            Seed("Alpha", 100, DateTime.Now.AddDays(-30));
            Seed("Beta", 0, DateTime.Now);
            var list = OpenList();
            // Default order is newest first, with the existing search's date between the two.
            Assert.Equal(new[] { "Beta", "Developer jobs", "Alpha" }, list.SavedSearches.Select(s => s.SearchName));

            Sort(list, "Name Ascending");
            Assert.Equal(new[] { "Alpha", "Beta", "Developer jobs" }, list.SavedSearches.Select(s => s.SearchName));
            // The alerts list is reordered too; Beta has no alert and stays out of it.
            Assert.Equal(new[] { "Alpha", "Developer jobs" }, list.SavedSearchesNotifs.Select(s => s.SearchName));

            Sort(list, "Date Ascending");
            // Oldest first: Alpha, then the existing search, then Beta.
            Assert.Equal(new[] { "Alpha", "Developer jobs", "Beta" }, list.SavedSearches.Select(s => s.SearchName));
            Assert.Equal((SortListViewModel.EnumOrder.Asc, SortListViewModel.EnumSortType.Date), (list.Order, list.Type));
        }

        // Opens the sort popup from the list's sort pill and chooses one of its rows.
        void Sort(SavedSearchesViewModel list, string choice)
        {
            // Follows the same order as Choose: start the command, wait for the popup, pick a row,
            // press OK, await the command.
            Run(async () =>
            {
                var sorting = list.OpenSortCommand.ExecuteAsync();
                await Task.Delay(50);
                var sort = (SortListViewModel)PopupNavigation.Instance.PopupStack.Last().BindingContext;
                // Searches both row sets by display name; the row's Type then picks the matching
                // select command.
                var row = sort.NameItems.Concat(sort.DateItems).Single(i => i.Name == choice);
                await (row.Type == SortListViewModel.EnumSortType.Name ? sort.NameSelectCommand : sort.DateSelectCommand).ExecuteAsync(row);
                await sort.OkCommand.ExecuteAsync();
                await sorting;
            });
        }
    }
}
