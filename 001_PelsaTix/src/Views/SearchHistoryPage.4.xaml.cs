/*
 * Restores a job search that the user revisits from the history list, using static tuples on
 * JobSearchPage as the channel between pages. The "search again" handler stores a result container
 * in one of three slots on JobSearchPage, chosen by which search field is set, and then navigates
 * to the job search page. When this page appears, it takes the first filled slot, clears it, calls
 * RegisterJobClick, copies the container's settings into static App fields and logs a tracking
 * event for the platform. When the page disappears, it resets a group of static action and
 * tracking tuples on JobSearchPage and JobSearchResultsPage. Deleting all history clears both the
 * user database and the view model's list.
 */
using System;
using PelsaTix.Models;
using PelsaTix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Newtonsoft.Json;
using PelsaTix.Services;

namespace PelsaTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchHistoryPage : ContentPage
    {
        public SearchHistoryPage()
        {
            InitializeComponent();

            // Both handlers are attached once per page instance, so they run every time this
            // instance is shown or hidden.
            this.Disappearing += SearchHistoryPage_Disappearing;
            this.Appearing += SearchHistoryPage_Appearing;
        }

        private async void SearchHistoryPage_Appearing(object sender, EventArgs e)
        {
            JobSearchResultContainer resultContainer = null;
            // A slot counts as empty only when it equals the default tuple, that is (null, false).
            // A slot holding (null, true) passes this check, but it leaves resultContainer null,
            // so the block at the "resultContainer != null" check is skipped.
            if (!JobSearchPage.searchHistoryPageParamsToDisplayJobResultsOnPressedBackButton.page1JobResultContainer.Equals(default(ValueTuple<JobSearchResultContainer, bool>)))
            {
                resultContainer = JobSearchPage.searchHistoryPageParamsToDisplayJobResultsOnPressedBackButton.page1JobResultContainer.jobResultContainer;
                // The slot is reset right after it is read, so the same container is not applied
                // again the next time the page appears.
                JobSearchPage.searchHistoryPageParamsToDisplayJobResultsOnPressedBackButton.page1JobResultContainer = default((JobSearchResultContainer, bool));
            }
            else if (!JobSearchPage.searchHistoryPageParamsToDisplayJobResultsOnPressedBackButton.page2JobResultContainer.Equals(default(ValueTuple<JobSearchResultContainer, bool>)))
            {
                resultContainer = JobSearchPage.searchHistoryPageParamsToDisplayJobResultsOnPressedBackButton.page2JobResultContainer.jobResultContainer;
                JobSearchPage.searchHistoryPageParamsToDisplayJobResultsOnPressedBackButton.page2JobResultContainer = default((JobSearchResultContainer, bool));
            }
            else if (!JobSearchPage.searchHistoryPageParamsToDisplayJobResultsOnPressedBackButton.page3JobResultContainer.Equals(default(ValueTuple<JobSearchResultContainer, bool>)))
            {
                resultContainer = JobSearchPage.searchHistoryPageParamsToDisplayJobResultsOnPressedBackButton.page3JobResultContainer.jobResultContainer;
                JobSearchPage.searchHistoryPageParamsToDisplayJobResultsOnPressedBackButton.page3JobResultContainer = default((JobSearchResultContainer, bool));
            }

            // Stays null when all three slots were empty, and then nothing is restored or tracked.
            if (resultContainer != null)
            {
                (Application.Current as App).UserDatabase.RegisterJobClick(resultContainer);
                // These two static fields on other pages are cleared before the App settings are
                // replaced from this container.
                JobSearchResultsPage.lastVisitedPage = null;
                JobSearchPage.savedSearchResultsContainer = null;

                // The container's stored state overwrites the global App settings. Code that reads
                // these App fields afterwards sees the revisited search, not the previous one.
                App.IsUserLoggedIn = resultContainer.IsUserLoggedIn;
                App.EnableRegexSearchFilter = resultContainer.EnableRegexSearchFilter;
                App.SearchItems = resultContainer.SearchItems;
                App.SideDrawerSelectedFilterOption = resultContainer.SelectedJobType;
                App.SideDrawerSelectedFilterOptionJobTitle = resultContainer.SelectedJobTitle;
                App.SideDrawerSelectedFilterOptionLocation = resultContainer.SelectedLocation;
                App.SortByMostRecent = resultContainer.SortByMostRecent;

                // Only one event is logged per appearance, chosen in the order Keywords, JobTitle,
                // Location, then HasFilter. A search with both keywords and a location logs only
                // the keywords events. A search with none of these set and no filter logs nothing.
                if (App.SearchItems.Keywords != null)
                {
                    Intent intent;
                    // The platform name is matched as a string. Any platform other than "iOS" or
                    // "Android" falls through both cases and logs no event.
                    switch (DeviceInfo.Platform.ToString())
                    {
                        case "iOS":
                            Tracking.TrackEvent("Btn_SearchHistory_ViewResults_Keywords_iOS".AddPageName(PageName.SearchHistoryPage));
                            // Each branch sends two records: a named event tagged with this page's
                            // name, and an intent whose extra key is specific to the search field
                            // and platform, with the value "viewresults".
                            intent = new Intent(Intent.ActionTrackEvents.Sharing, Intent.ActionTrackEvents.Sharing);
                            intent.PutExtra(Extra.Sharing.ViewResults_Keywords_iOS, "viewresults");
                            Tracking.TrackIntent(intent);
                            break;
                        case "Android":
                            Tracking.TrackEvent("Btn_SearchHistory_ViewResults_Keywords_Android".AddPageName(PageName.SearchHistoryPage));
                            intent = new Intent(Intent.ActionTrackEvents.Sharing, Intent.ActionTrackEvents.Sharing);
                            intent.PutExtra(Extra.Sharing.ViewResults_Keywords_Android, "viewresults");
                            Tracking.TrackIntent(intent);
                            break;
                    }
                }
                else if (App.SearchItems.JobTitle != null)
                {
                    Intent intent;
                    switch (DeviceInfo.Platform.ToString())
                    {
                        case "iOS":
                            Tracking.TrackEvent("Btn_SearchHistory_ViewResults_JobTitle_iOS".AddPageName(PageName.SearchHistoryPage));
                            intent = new Intent(Intent.ActionTrackEvents.Sharing, Intent.ActionTrackEvents.Sharing);
                            intent.PutExtra(Extra.Sharing.ViewResults_JobTitle_iOS, "viewresults");
                            Tracking.TrackIntent(intent);
                            break;
                        case "Android":
                            Tracking.TrackEvent("Btn_SearchHistory_ViewResults_JobTitle_Android".AddPageName(PageName.SearchHistoryPage));
                            intent = new Intent(Intent.ActionTrackEvents.Sharing, Intent.ActionTrackEvents.Sharing);
                            intent.PutExtra(Extra.Sharing.ViewResults_JobTitle_Android, "viewresults");
                            Tracking.TrackIntent(intent);
                            break;
                    }
                }
                else if (App.SearchItems.Location != null)
                {
                    Intent intent;
                    switch (DeviceInfo.Platform.ToString())
                    {
                        case "iOS":
                            Tracking.TrackEvent("Btn_SearchHistory_ViewResults_Location_iOS".AddPageName(PageName.SearchHistoryPage));
                            intent = new Intent(Intent.ActionTrackEvents.Sharing, Intent.ActionTrackEvents.Sharing);
                            intent.PutExtra(Extra.Sharing.ViewResults_Location_iOS, "viewresults");
                            Tracking.TrackIntent(intent);
                            break;
                        case "Android":
                            Tracking.TrackEvent("Btn_SearchHistory_ViewResults_Location_Android".AddPageName(PageName.SearchHistoryPage));
                            intent = new Intent(Intent.ActionTrackEvents.Sharing, Intent.ActionTrackEvents.Sharing);
                            intent.PutExtra(Extra.Sharing.ViewResults_Location_Android, "viewresults");
                            Tracking.TrackIntent(intent);
                            break;
                    }
                }
                else if (resultContainer.HasFilter == true)
                {
                    Intent intent;
                    switch (DeviceInfo.Platform.ToString())
                    {
                        case "iOS":
                            Tracking.TrackEvent("Btn_SearchHistory_ViewResults_Open/Closed_iOS".AddPageName(PageName.SearchHistoryPage));
                            intent = new Intent(Intent.ActionTrackEvents.Sharing, Intent.ActionTrackEvents.Sharing);
                            intent.PutExtra(Extra.Sharing.ViewResults_OpenClosed_iOS, "viewresults");
                            Tracking.TrackIntent(intent);
                            break;
                        case "Android":
                            Tracking.TrackEvent("Btn_SearchHistory_ViewResults_Open/Closed_Android".AddPageName(PageName.SearchHistoryPage));
                            intent = new Intent(Intent.ActionTrackEvents.Sharing, Intent.ActionTrackEvents.Sharing);
                            intent.PutExtra(Extra.Sharing.ViewResults_OpenClosed_Android, "viewresults");
                            Tracking.TrackIntent(intent);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Removes later history entries whose Keywords, JobTitle, Location and HasFilter all match
        /// an earlier entry, keeping the first occurrence. The fields are compared with ==, so
        /// whether two values count as equal depends on their types.
        /// </summary>
        private void RemovingDuplicateHistoryItems()
        {
            if (vm.RecentSearchHistory.Count > 0)
            {
                // Count is read again on every pass because removals shrink the list during the
                // loop.
                for (int i = 0; i < vm.RecentSearchHistory.Count; i++)
                {
                    // j runs downward from the end to i + 1. RemoveAt(j) shifts only items after
                    // j, which were already checked, so no candidate is skipped. For [A, B, A2,
                    // A3] where A2 and A3 match A: with i = 0, j = 3 removes A3, j = 2 removes A2,
                    // and j = 1 keeps B, leaving [A, B].
                    for (int j = vm.RecentSearchHistory.Count - 1; j > i; j--)
                    {
                        if ((vm.RecentSearchHistory[i].Keywords == vm.RecentSearchHistory[j].Keywords)
                            && (vm.RecentSearchHistory[i].JobTitle == vm.RecentSearchHistory[j].JobTitle)
                            && (vm.RecentSearchHistory[i].Location == vm.RecentSearchHistory[j].Location)
                            && (vm.RecentSearchHistory[i].HasFilter == vm.RecentSearchHistory[j].HasFilter))
                        {
                            vm.RecentSearchHistory.RemoveAt(j);
                        }
                    }
                }
            }
        }

        private void SearchHistoryPage_Disappearing(object sender, EventArgs e)
        {
            // These three values are set to explicit tuples (Keyword search option,
            // SearchFrom.Others, and so on) rather than to default. Code that reads them after
            // this page closes sees these values.
            JobSearchPage.SearchHistoryJobSearchPageActions.onJobSearchPageGoButtonPressed.currentJobSearchPageGoButtonPressedValue = (JobSearchResultContainer.SearchOption.Keyword, JobSearchResultContainer.SearchFrom.Others);
            JobSearchPage.SearchHistoryJobSearchPageActions.onJobSearchPageSearchIconPressed.currentJobSearchPageSearchIconPressedValue = (false, JobSearchResultContainer.SearchFrom.Others);
            JobSearchPage.SearchHistoryJobSearchPageActions.onJobSearchPageSearchItemChanged.currentJobSearchPageSearchItemChangedAndSearchOptionValue = (null, null, JobSearchResultContainer.SearchOption.Keyword, false, JobSearchResultContainer.SearchFrom.Others);
            // The remaining fields are reset to their default tuples, which gives nulls, false and
            // zero values throughout.
            JobSearchPage.SearchHistoryJobSearchPageActions.onJobSearchPageSideDrawerClosed.currentJobSearchPageSideDrawerApplyButtonPressedValue = default((bool, bool, bool, (bool, PelsaTix.Models.SortByOption, bool)));
            // This resets all three result slots that the Appearing handler and the search-again
            // handler read and write.
            JobSearchPage.searchHistoryPageParamsToDisplayJobResultsOnPressedBackButton = default((ValueTuple<JobSearchResultContainer, bool>, ValueTuple<JobSearchResultContainer, bool>, ValueTuple<JobSearchResultContainer, bool>));
            JobSearchPage.searchHistoryPageMightParamsToCallJobSearchPageTriggeredEventHandler = default((ValueTuple<ViewCell, bool>, ValueTuple<ViewCell, bool>, ValueTuple<ViewCell, bool>, ValueTuple<JobSearchResultContainer.SearchOption, bool>, ValueTuple<JobSearchResultContainer.SearchFrom, bool>));
            JobSearchPage.SearchBarEventTracking.onSearchIconPressedTracking.searchHistoryPageInitialValue = default((string, bool));
            JobSearchPage.SearchBarEventTracking.onGoButtonPressedTracking.searchHistoryPageInitialValue = default((string, bool));
            // The back-button state is set to false, while the search type is kept as
            // SearchHistory.
            JobSearchResultsPage.SearchHistoryJobSearchResultsPageActions.onBackButtonPressed.currentJobSearchResultPageBackButtonPressedValue = (false, JobSearchResultContainer.SearchType.SearchHistory);
            JobSearchResultsPage.SearchHistoryJobSearchResultsPageActions.onJobSelected.currentJobSearchResultPageJobSelected = default((ValueTuple<JobSearchResultContainer, JobSearchResultContainer.SearchType, (JobSearchItem jobSearchItem, string sourcePage, string date), bool>, ValueTuple<JobSearchResultContainer, JobSearchResultContainer.SearchType, (JobSearchItem jobSearchItem, string sourcePage, string date), bool>, ValueTuple<JobSearchResultContainer, JobSearchResultContainer.SearchType, (JobSearchItem jobSearchItem, string sourcePage, string date), bool>));
        }

        private async void OnDeleteAllHistoryButtonClicked(object sender, EventArgs e)
        {
            // Deletion itself happens only in ShowAlert, and only after the user confirms.
            ShowAlert(AppResources.Alert_DeleteAllHistory_Title);
        }

        private async void ShowAlert(string message)
        {
            // DisplayAlert is shown on the app's main page. It returns true only when the user
            // taps the confirm button, and false when they cancel.
            bool displayAlert = await App.Current.MainPage.DisplayAlert(AppResources.Alert_DeleteAllHistory_Title, message, AppResources.Alert_Btn_Confirm, AppResources.Alert_Btn_Cancel);
            if (displayAlert == true)
            {
                (Application.Current as App).UserDatabase.DeleteAllSearchHistory();
                vm.RecentSearchHistory.Clear();
            }
        }

        private async void OnSearchAgainButtonClicked(object sender, EventArgs e)
        {
            // When RemainingSearches is zero, the handler neither stores a container nor
            // navigates.
            if (MaxSearchLimit.RemainingSearches != 0)
            {
                // The clicked row's data comes from the button's BindingContext. If the sender is
                // not a Button bound to a SearchHistoryModel, no slot is written, but the
                // navigation below still runs.
                if ((sender is Button btn) && (btn.BindingContext is SearchHistoryModel model))
                {
                    JobSearchResultContainer resultContainer = null;
                    (JobSearchResultContainer jobResultContainer, bool isExecuted) mostRecentJobContainer =
                        JobSearchPage.searchHistoryPageParamsToDisplayJobResultsOnPressedBackButton.page1JobResultContainer;
                    // When the page1 slot is empty, the container is built from the clicked row's
                    // model. Otherwise the container already in page1 is reused, whichever row was
                    // clicked.
                    if (mostRecentJobContainer.Equals(default((JobSearchResultContainer, bool))))
                    {
                        resultContainer = model.GetSearchHistoryJSON();
                    }
                    else
                    {
                        resultContainer = mostRecentJobContainer.jobResultContainer;
                    }

                    // The branch is chosen from resultContainer.SearchItems, so the slot written
                    // depends on the search being run again.
                    if (resultContainer.SearchItems.Keywords != null)
                    {
                        // Keyword searches go to page1, job-title searches to page2, and location
                        // searches to page3. The true flag marks the slot as set.
                        JobSearchPage.searchHistoryPageParamsToDisplayJobResultsOnPressedBackButton.page1JobResultContainer = (resultContainer, true);

                        Intent intent;
                        switch (DeviceInfo.Platform.ToString())
                        {
                            case "iOS":
                                Tracking.TrackEvent("Btn_SearchHistory_SearchAgain_Keywords_iOS".AddPageName(PageName.SearchHistoryPage));
                                intent = new Intent(Intent.ActionTrackEvents.Sharing, Intent.ActionTrackEvents.Sharing);
                                intent.PutExtra(Extra.Sharing.SearchAgain_Keywords_iOS, "searchagain");
                                Tracking.TrackIntent(intent);
                                break;
                            case "Android":
                                Tracking.TrackEvent("Btn_SearchHistory_SearchAgain_Keywords_Android".AddPageName(PageName.SearchHistoryPage));
                                intent = new Intent(Intent.ActionTrackEvents.Sharing, Intent.ActionTrackEvents.Sharing);
                                intent.PutExtra(Extra.Sharing.SearchAgain_Keywords_Android, "searchagain");
                                Tracking.TrackIntent(intent);
                                break;
                        }
                    }
                    else if (resultContainer.SearchItems.JobTitle != null)
                    {
                        JobSearchPage.searchHistoryPageParamsToDisplayJobResultsOnPressedBackButton.page2JobResultContainer = (resultContainer, true);

                        Intent intent;
                        switch (DeviceInfo.Platform.ToString())
                        {
                            case "iOS":
                                Tracking.TrackEvent("Btn_SearchHistory_SearchAgain_JobTitle_iOS".AddPageName(PageName.SearchHistoryPage));
                                intent = new Intent(Intent.ActionTrackEvents.Sharing, Intent.ActionTrackEvents.Sharing);
                                intent.PutExtra(Extra.Sharing.SearchAgain_JobTitle_iOS, "searchagain");
                                Tracking.TrackIntent(intent);
                                break;
                            case "Android":
                                Tracking.TrackEvent("Btn_SearchHistory_SearchAgain_JobTitle_Android".AddPageName(PageName.SearchHistoryPage));
                                intent = new Intent(Intent.ActionTrackEvents.Sharing, Intent.ActionTrackEvents.Sharing);
                                intent.PutExtra(Extra.Sharing.SearchAgain_JobTitle_Android, "searchagain");
                                Tracking.TrackIntent(intent);
                                break;
                        }
                    }
                    else if (resultContainer.SearchItems.Location != null)
                    {
                        // A location search and a filter-only search both write page3, so the
                        // second one overwrites the first.
                        JobSearchPage.searchHistoryPageParamsToDisplayJobResultsOnPressedBackButton.page3JobResultContainer = (resultContainer, true);

                        Intent intent;
                        switch (DeviceInfo.Platform.ToString())
                        {
                            case "iOS":
                                Tracking.TrackEvent("Btn_SearchHistory_SearchAgain_Location_iOS".AddPageName(PageName.SearchHistoryPage));
                                intent = new Intent(Intent.ActionTrackEvents.Sharing, Intent.ActionTrackEvents.Sharing);
                                intent.PutExtra(Extra.Sharing.SearchAgain_Location_iOS, "searchagain");
                                Tracking.TrackIntent(intent);
                                break;
                            case "Android":
                                Tracking.TrackEvent("Btn_SearchHistory_SearchAgain_Location_Android".AddPageName(PageName.SearchHistoryPage));
                                intent = new Intent(Intent.ActionTrackEvents.Sharing, Intent.ActionTrackEvents.Sharing);
                                intent.PutExtra(Extra.Sharing.SearchAgain_Location_Android, "searchagain");
                                Tracking.TrackIntent(intent);
                                break;
                        }
                    }
                    else if (resultContainer.HasFilter == true)
                    {
                        // Reached only when Keywords, JobTitle and Location are all null. A
                        // container with none of these set and no filter writes no slot.
                        JobSearchPage.searchHistoryPageParamsToDisplayJobResultsOnPressedBackButton.page3JobResultContainer = (resultContainer, true);
                        
                        Intent intent;
                        switch (DeviceInfo.Platform.ToString())
                        {
                            case "iOS":
                                Tracking.TrackEvent("Btn_SearchHistory_SearchAgain_Open/Closed_iOS".AddPageName(PageName.SearchHistoryPage));
                                intent = new Intent(Intent.ActionTrackEvents.Sharing, Intent.ActionTrackEvents.Sharing);
                                intent.PutExtra(Extra.Sharing.SearchAgain_OpenClosed_iOS, "searchagain");
                                Tracking.TrackIntent(intent);
                                break;
                            case "Android":
                                Tracking.TrackEvent("Btn_SearchHistory_SearchAgain_Open/Closed_Android".AddPageName(PageName.SearchHistoryPage));
                                intent = new Intent(Intent.ActionTrackEvents.Sharing, Intent.ActionTrackEvents.Sharing);
                                intent.PutExtra(Extra.Sharing.SearchAgain_OpenClosed_Android, "searchagain");
                                Tracking.TrackIntent(intent);
                                break;
                        }
                    }
                }
                // The route begins with "//", which makes it an absolute Shell route. Navigation
                // replaces the current stack with the job search page under mainPage/homePage.
                await Shell.Current.GoToAsync("//mainPage/homePage/jobSearchPage");
            }
            else
            {
                // The zero-remaining-searches case returns here without showing the user anything.
                return;
            }
        }
    }
}
