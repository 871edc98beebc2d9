/*
 * Starts the app under different server settings, environment variables and launch arguments, and
 * checks which page or popup appears first. Store's settings, versions and push tokens shape the
 * server's side, and PELSATIX_SERVICES points the app at another address. SignIn logs in through
 * LoginViewModel so later steps run as a signed-in user. Notification tests raise events through
 * CrossFirebasePushNotification and wait for the saved search's job list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using MonkeyCache.FileStore;
using PelsaTix.ViewModels;
using PelsaTix.Views;
using Plugin.FirebasePushNotification;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace PelsaTix.Tests
{
    public class StartupTests : AppTest
    {
        // The text of a Popup.StartPopup message on the popup stack.
        static bool PopupShows(string message) => PopupNavigation.Instance.PopupStack
            .Any(p => p.Content is Frame f && f.Content is Label l && l.Text == message);

        // The saved search's job list is on top with its jobs loaded.
        bool JobListShown() => Shell?.CurrentPage is SavedSearchJobListPage page
            && ((SavedSearchesJobListViewModel)page.BindingContext).HasResults;

        /// <summary>
        /// Logs in outside any page and checks that the "LogStatus" barrel key then reads "true".
        /// </summary>
        void SignIn()
        {
            var login = new LoginViewModel { Email = "user@example.com", Password = "Secret1!" };
            Run(() => login.LoginCommand.ExecuteAsync());
            Assert.Equal("true", Barrel.Current.Get<string>("LogStatus"));
        }

        [Fact]
        public void Start_ShowsHomePageUnderSearchAndConnectPageUnderActivity()
        {
            Start();
            Assert.True(WaitFor(() => Shell?.CurrentPage is HomePage));

            // Switching the shell's current tab to Activity should show ConnectPage.
            Shell.CurrentItem.CurrentItem = Shell.CurrentItem.Items.Single(tab => tab.Title == "Activity");
            Assert.True(WaitFor(() => Shell.CurrentPage is ConnectPage));
        }

        [Fact]
        public void Start_SupportedWithMessage_ShowsTheMessage()
        {
            // A latest version above the app's own still counts as supported: the update message
            // pops up and the shell stays as MainPage.
            Store.Settings.LatestVersion = "99.0";
            Start();
            Assert.True(WaitFor(() => PopupShows(Store.Settings.UpdateMessage)));
            Assert.IsType<AppShell>(App.MainPage);
        }

        [Fact]
        public void Start_Unsupported_ShowsUnsupportedViewWithTheServersMessage()
        {
            // A lowest version above the app's own makes the app unsupported, so MainPage becomes
            // UnsupportedView.
            Store.LowestVersion = "99.0";
            Start();
            Assert.True(WaitFor(() => App.MainPage is UnsupportedView));
            var view = (UnsupportedView)App.MainPage;
            Assert.Equal(Store.Settings.UnsupportedMessage, view.FindByName<Label>("Label").Text);
        }

        [Fact]
        public void Start_NoServer_OpensTheSearchTab()
        {
            // Points the app at a local address where no server is expected to answer; startup
            // still ends on the home page.
            Environment.SetEnvironmentVariable("PELSATIX_SERVICES", "http://127.0.0.1:9");
            Start();
            Assert.True(WaitFor(() => Shell?.CurrentPage is HomePage));
        }

        // A network that takes its time: the version check waits for it off the main thread.
        [Fact]
        public void Start_ServerSlowToAnswer_ReturnsAtOnceAndOpensWhenItFails()
        {
            // Port 0 lets the system pick a free port. The listener never accepts, so connections
            // open but get no reply.
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            Environment.SetEnvironmentVariable("PELSATIX_SERVICES", "http://" + silent.LocalEndpoint);
            var clock = Stopwatch.StartNew();
            Start();
            // Start must return quickly while the version check is still waiting, with no MainPage
            // set yet.
            Assert.True(clock.Elapsed < TimeSpan.FromSeconds(5));
            Assert.Null(App.MainPage);

            // Stopping the listener makes the pending request fail, after which the home page
            // opens.
            silent.Stop();
            Assert.True(WaitFor(() => Shell?.CurrentPage is HomePage));
        }

        [Fact]
        public void FirstRun_StoresTheCountryOfTheRegion()
        {
            Start();
            // The first run stores the region's three-letter code and display name in the barrel.
            Assert.Equal(RegionInfo.CurrentRegion.ThreeLetterISORegionName, Barrel.Current.Get<string>("countryCode"));
            Assert.Equal(RegionInfo.CurrentRegion.DisplayName, Barrel.Current.Get<string>("countryName"));
        }

        [Fact]
        public void PushToken_IsRegisteredAfterFiveSeconds_AndAgainWhenRefreshed()
        {
            Start();
            Assert.True(WaitFor(() => Store.PushTokens.Values.Any(r => r.Token == CrossFirebasePushNotification.Current.Token)));

            // A refreshed token must be registered as well as the first one.
            CrossFirebasePushNotification.RefreshToken();
            Assert.True(WaitFor(() => Store.PushTokens.Values.Any(r => r.Token == CrossFirebasePushNotification.Current.Token)));
        }

        [Fact]
        public void PushToken_SignedIn_IsRegisteredForTheAccount()
        {
            Start();
            SignIn();
            // Sets the stored device token to a different value before the refresh.
            Preferences.Set("PushDeviceToken", "old");
            CrossFirebasePushNotification.RefreshToken();
            // The token record must carry the signed-in account's email.
            Assert.True(WaitFor(() => Store.PushTokens.Values.Any(r => r.Token == CrossFirebasePushNotification.Current.Token && r.Email == "user@example.com")));
        }

        [Fact]
        public void Home_ShowsTheAppMessage()
        {
            Start();
            Assert.True(WaitFor(() => PopupNavigation.Instance.PopupStack.OfType<DisplayMessagePage>().Any()));
            // The popup's title and text come from the server's message settings.
            var message = (DisplayMessageViewModel)PopupNavigation.Instance.PopupStack.OfType<DisplayMessagePage>().Single().BindingContext;
            Assert.Equal(Store.Settings.Message.Title, message.MsgTitle);
            Assert.Equal(Store.Settings.Message.Detail, message.Message);
        }

        [Fact]
        public void SavedSearchId_AtStart_OpensItsJobList()
        {
            Start();
            SignIn();
            // A second start with a saved-search ID as its argument opens that search's job list.
            Start("ss1001");
            Assert.True(WaitFor(JobListShown));
        }

        [Fact]
        public void TappedNotification_SignedIn_OpensTheSavedSearchsJobList()
        {
            Start();
            SignIn();
            // The saved search ID travels under the "ssID" key of the notification data.
            CrossFirebasePushNotification.OpenNotification(new Dictionary<string, object> { ["ssID"] = "ss1001" });
            Assert.True(WaitFor(JobListShown));
        }

        [Fact]
        public void ReceivedNotification_ShowsIt_AndATapOpensTheJobList()
        {
            Start();
            SignIn();
            CrossFirebasePushNotification.ReceiveNotification(new Dictionary<string, object> { ["title"] = "New jobs", ["body"] = "3 new jobs match Developer jobs", ["ssID"] = "ss1001" });
            // A notification received while the app runs is shown as a FauxNotificationPage popup.
            Assert.True(WaitFor(() => PopupNavigation.Instance.PopupStack.OfType<FauxNotificationPage>().Any()));
            var notification = PopupNavigation.Instance.PopupStack.OfType<FauxNotificationPage>().Single();
            var shown = (FauxNotificationViewModel)notification.BindingContext;
            Assert.Equal(("New jobs", "3 new jobs match Developer jobs"), (shown.MsgTitle, shown.Message));
            // Answering yes opens the saved search named by the notification's ssID.
            shown.YesCommand.Execute(null);
            Assert.True(WaitFor(JobListShown));
        }

        [Fact]
        public void DeepLink_AsTheStartsArgument_OpensTheJobOfItsQuery()
        {
            var id = Store.Jobs.First().JobID;
            // The job ID is the query part of the start argument.
            Start("https://lanvotoandroidapp/job?" + id);
            Assert.True(WaitFor(() => Shell?.CurrentPage is JobDetailPage));
        }

        [Fact]
        public void BadSavedSearchId_ShowsTheFailurePopup()
        {
            // An ID that matches no saved search ends in the failure popup instead of a job list.
            Start("nosuchsearch");
            Assert.True(WaitFor(() => PopupShows("Failed to get Saved Search. Please check that you're logged in.")));
        }
    }
}
