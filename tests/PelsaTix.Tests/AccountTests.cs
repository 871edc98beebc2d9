/*
 * Drives the app headlessly through its account screens (the Activity tab, sign-in, main menu,
 * settings, theme, feedback, help and country pages) and checks what reaches the test server's
 * Store, the Preferences file, the Barrel cache and Browser.Opened. Each test starts the app
 * through the AppTest base, moves on by running view-model commands through Run or by tapping
 * views, and waits with WaitFor until Shell.CurrentPage has the expected type before reading its
 * BindingContext. The helpers build on each other: Activity starts the app on the Activity tab,
 * SignIn fills and submits the login page, and SignedIn chains them and waits for the signed-in
 * state. Network, alert answers and device theme are changed through the stubs' test-only setters
 * and HeadlessPlatform.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using HeadlessForms;
using MonkeyCache.FileStore;
using PelsaTix.ViewModels;
using PelsaTix.Views;
using PelsaTix.Views.Help;
using PelsaTix.Views.MainMenu;
using PelsaTix.Views.Setting;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace PelsaTix.Tests
{
    public class AccountTests : AppTest
    {
        /// <summary>
        /// SignedIn only succeeds if the test server accepts this pair. The logon tests use "wrong"
        /// and "" as passwords the server must refuse.
        /// </summary>
        const string Email = "user@example.com", Password = "Secret1!";

        // The app started, on the Activity tab.
        ConnectViewModel Activity()
        {
            Start();
            Assert.True(WaitFor(() => Shell?.CurrentPage is HomePage));
            // HomePage is awaited first so that Shell.CurrentItem exists. The tab is picked by
            // title, so Single throws if no tab, or more than one, is titled Activity.
            Shell.CurrentItem.CurrentItem = Shell.CurrentItem.Items.Single(tab => tab.Title == "Activity");
            Assert.True(WaitFor(() => Shell.CurrentPage is ConnectPage));
            return (ConnectViewModel)Shell.CurrentPage.BindingContext;
        }

        // Sign in from the Activity tab's sign-in button; returns the login page's view model.
        LoginViewModel SignIn(ConnectViewModel activity, string password = Password)
        {
            Run(activity.LoginCommand.ExecuteAsync);
            Assert.True(WaitFor(() => Shell.CurrentPage is LoginPage));
            var page = Shell.CurrentPage;
            // The entries are found by x:Name, so renaming Email or Password in the login page's
            // XAML breaks this helper.
            page.FindByName<Entry>("Email").Text = Email;
            page.FindByName<Entry>("Password").Text = password;
            var login = (LoginViewModel)page.BindingContext;
            // Returns without waiting for the outcome. SignedIn waits for LoggedIn, and the logon
            // tests read LoginFailed.
            Run(login.LoginCommand.ExecuteAsync);
            return login;
        }

        ConnectViewModel SignedIn()
        {
            var activity = Activity();
            SignIn(activity);
            // Both conditions are checked together: the login page must have closed back to
            // ConnectPage, and the tab's view model must report the user signed in.
            Assert.True(WaitFor(() => Shell.CurrentPage is ConnectPage && activity.LoggedIn));
            return activity;
        }

        /// <summary>
        /// Runs a navigation command and returns the page it leads to. The test fails here if
        /// Shell.CurrentPage never becomes a T.
        /// </summary>
        T Open<T>(Func<System.Threading.Tasks.Task> command) where T : Page
        {
            Run(command);
            Assert.True(WaitFor(() => Shell.CurrentPage is T));
            return (T)Shell.CurrentPage;
        }

        /// <summary>
        /// Depth-first over the logical tree, each parent before its children in logical-child
        /// order. Tap's index and the error-label order in the feedback test count in this order.
        /// </summary>
        static IEnumerable<Element> Tree(Element e) => new[] { e }.Concat(((IElementController)e).LogicalChildren.SelectMany(Tree));

        static void Tap(Page page, int index)
        {
            // Picks the index-th view in Tree order that carries a tap gesture and fires its one
            // TapGestureRecognizer; Single throws if the view has two. The settings tests take
            // index 0 as clear app data and index 1 as delete account.
            var view = Tree(page).OfType<View>().Where(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any()).ElementAt(index);
            view.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(view);
        }

        [Fact]
        public void SignIn_FromActivityTab_KeepsTheTokenAndReturns()
        {
            var activity = SignedIn();

            // The server's session, keyed by the clientID the app stored, must carry the same
            // token the app keeps as authToken.
            var session = Store.Sessions[Preferences.Get("clientID", null)];
            Assert.Equal(session.Token, Preferences.Get("authToken", null));
            Assert.Equal(Email, activity.LoggedInTxt);
        }

        [Fact]
        public void SignIn_ForgotPasswordAndCreateAccount_OpenTheBrowser()
        {
            var activity = Activity();
            var login = Open<LoginPage>(activity.LoginCommand.ExecuteAsync).BindingContext as LoginViewModel;

            Run(login.ForgotPWCommand.ExecuteAsync);
            // Each check reads the latest entry of Browser.Opened, so the second check sees only
            // the address the second command opened.
            Assert.EndsWith("/Home/ResetPassword", Browser.Opened.Last());
            Run(login.CreateAccCommand.ExecuteAsync);
            Assert.EndsWith("/Candidate/Registration/", Browser.Opened.Last());
        }

        [Fact]
        public void ActivityTab_SignedIn_ShowsCountsAndEachRowOpensItsPage()
        {
            // Puts one search-history entry into the Barrel as DataContract XML, and one server
            // application for this email on the first job. This makes the history and application
            // counts 1.
            var history = new System.IO.MemoryStream();
            new DataContractSerializer(typeof(List<Models.SearchHistoryModel>)).WriteObject(history, new List<Models.SearchHistoryModel> { new Models.SearchHistoryModel() });
            Barrel.Current.Add("SearchHistory", System.Text.Encoding.UTF8.GetString(history.ToArray()), TimeSpan.Zero);
            Store.Applications.Add(new JobBoardServer.Application { ApplicationID = 1, Email = Email, Date = DateTime.Now, Post = new JobBoardServer.JobAppFormPost { JobID = Store.Jobs[0].JobID } });
            var activity = SignedIn();

            // Order matches the tuple below: saved jobs, history, CVs, saved searches,
            // notifications, applications. Counts this test does not add come from data present
            // before it runs, and they are polled rather than read once.
            string[] counts = { "0", "1", "2", "1", "1", "1" };
            Assert.True(WaitFor(() => counts.SequenceEqual(new[] { activity.SavedJobCount, activity.SearchHistoryCount, activity.CVCount, activity.SavedSearchCount, activity.NotifCount, activity.AppCount })));
            // Each row pairs a command with the page it must open; the saved-searches and
            // notifications rows both lead to SavedSearchesCustomTab. Popping back to ConnectPage
            // after each row makes the next one start from the tab.
            var rows = new (AsyncCommandLike Command, Type Page)[]
            {
                (activity.SavedJobsCommand.ExecuteAsync, typeof(SavedJobsPage)), (activity.SearchHistoryCommand.ExecuteAsync, typeof(SearchHistoryPage)),
                (activity.SavedSearchesCustomCommand.ExecuteAsync, typeof(SavedSearchesCustomTab)), (activity.NotifCommand.ExecuteAsync, typeof(SavedSearchesCustomTab)),
                (activity.CVListCommand.ExecuteAsync, typeof(CVListPage)), (activity.RecentAppsCommand.ExecuteAsync, typeof(RecentAppsPage)),
                (activity.SettingsCommand.ExecuteAsync, typeof(SettingsPage)), (activity.MainMenuCommand.ExecuteAsync, typeof(MainMenuPage)),
            };
            foreach (var row in rows)
            {
                Run(() => row.Command());
                // The page name is the assertion message, so a failure names the row that broke.
                Assert.True(WaitFor(() => Shell.CurrentPage?.GetType() == row.Page), row.Page.Name);
                Run(() => Shell.Navigation.PopAsync());
                Assert.True(WaitFor(() => Shell.CurrentPage is ConnectPage));
            }
        }

        /// <summary>
        /// A named delegate type for the row tuples, so ExecuteAsync method groups can be stored as
        /// their first element.
        /// </summary>
        delegate System.Threading.Tasks.Task AsyncCommandLike();

        [Fact]
        public void ActivityTab_SignedOutAndOffline_OffersSignInThenTryAgain()
        {
            var activity = Activity();
            Assert.False(activity.LoggedIn);

            // The value differs, so the stub also raises ConnectivityChanged. With no access,
            // TryAgain must leave IsNotConnected true; with Internet back, a second TryAgain
            // clears it.
            Connectivity.SetNetworkAccess(NetworkAccess.None);
            Run(activity.TryAgainCommand.ExecuteAsync);
            Assert.True(activity.IsNotConnected);
            Connectivity.SetNetworkAccess(NetworkAccess.Internet);
            Run(activity.TryAgainCommand.ExecuteAsync);
            Assert.False(activity.IsNotConnected);
        }

        [Fact]
        public void SignOut_FromMainMenu_ForgetsTokenAndSession()
        {
            var activity = SignedIn();
            // Read before signing out, because the test afterwards checks that the server dropped
            // the session under this clientID.
            var client = Preferences.Get("clientID", null);
            var menu = (MainMenuViewModel)Open<MainMenuPage>(activity.MainMenuCommand.ExecuteAsync).BindingContext;
            Assert.Equal(Email, menu.EmailTxt);

            Run(menu.SignOutCommand.ExecuteAsync);

            Assert.False(menu.LoggedIn);
            // Sign-out leaves the keys as empty strings rather than removing them, so Get returns
            // "" and not its null default.
            Assert.Equal("", Preferences.Get("authToken", null));
            Assert.Equal("", Preferences.Get("sessionID", null));
            Assert.False(Store.Sessions.ContainsKey(client));
        }

        [Fact]
        public void MainMenu_ShowsCountryAndVersion_AndOpensItsPages()
        {
            var activity = Activity();
            var menu = (MainMenuViewModel)Open<MainMenuPage>(activity.MainMenuCommand.ExecuteAsync).BindingContext;
            // Compared with the values the app reads, VersionTracking and the Barrel's
            // countryName, not with fixed text.
            Assert.Equal("Version " + VersionTracking.CurrentVersion, menu.VersionTxt);
            Assert.Equal(Barrel.Current.Get<string>("countryName"), menu.CountryTxt);

            Run(menu.PrivacyPolicyCommand.ExecuteAsync);
            Assert.EndsWith("PolicyView.aspx?t=pp", Browser.Opened.Last());
            Run(menu.TermsConditionsCommand.ExecuteAsync);
            Assert.EndsWith("PolicyView.aspx?t=wt", Browser.Opened.Last());
            // The user is signed out here, so SignInCommand must open LoginPage. Each page is
            // popped back to MainMenuPage before the next row.
            foreach (var (command, page) in new (AsyncCommandLike, Type)[] { (menu.SettingsCommand.ExecuteAsync, typeof(SettingsPage)),
                (menu.CountryCommand.ExecuteAsync, typeof(CountryPage)), (menu.IssueCommand.ExecuteAsync, typeof(FeedbackPage)),
                (menu.FAQCommand.ExecuteAsync, typeof(FAQListPage)), (menu.SignInCommand.ExecuteAsync, typeof(LoginPage)) })
            {
                Run(() => command());
                Assert.True(WaitFor(() => Shell.CurrentPage?.GetType() == page), page.Name);
                Run(() => Shell.Navigation.PopAsync());
                Assert.True(WaitFor(() => Shell.CurrentPage is MainMenuPage));
            }
        }

        [Fact]
        public void Settings_ClearAppData_AfterConfirmation()
        {
            var page = Open<SettingsPage>(Activity().SettingsCommand.ExecuteAsync);
            Barrel.Current.Add("SavedJobs", "x", TimeSpan.Zero);
            Barrel.Current.Add("ViewedJobs", "x", TimeSpan.Zero);

            // AlertAnswer answers the confirmation. After the declined tap, Pump(100) runs before
            // the check, so the data must still be there; the accepted tap must remove both keys.
            HeadlessPlatform.AlertAnswer = false;
            Tap(page, 0);
            Pump(100);
            Assert.True(Barrel.Current.Exists("SavedJobs"));
            HeadlessPlatform.AlertAnswer = true;
            Tap(page, 0);
            Assert.True(WaitFor(() => !Barrel.Current.Exists("SavedJobs") && !Barrel.Current.Exists("ViewedJobs")));
        }

        [Fact]
        public void Settings_DeleteAccount_RemovesItOnTheServerAndSignsOut()
        {
            // Tap index 1 is the delete-account row; the account must vanish from the server and
            // the stored token must be emptied.
            var page = Open<SettingsPage>(SignedIn().SettingsCommand.ExecuteAsync);
            var settings = (SettingsViewModel)page.BindingContext;

            Tap(page, 1);

            Assert.True(WaitFor(() => !settings.LoggedIn));
            Assert.DoesNotContain(Store.Accounts, a => a.Email == Email);
            Assert.Equal("", Preferences.Get("authToken", null));
        }

        [Fact]
        public void Settings_DeleteAccount_RefusedByTheServer_KeepsTheUserSignedIn()
        {
            var page = Open<SettingsPage>(SignedIn().SettingsCommand.ExecuteAsync);
            var settings = (SettingsViewModel)page.BindingContext;
            // With its sessions cleared, the server refuses the delete. The app must show the
            // failure toast and keep both the sign-in and the account.
            Store.Sessions.Clear();

            Tap(page, 1);

            Assert.True(WaitFor(() => Toasts.Contains("Account removal failed")));
            Assert.True(settings.LoggedIn);
            Assert.Contains(Store.Accounts, a => a.Email == Email);
        }

        [Fact]
        public void Theme_PopupAndThemePage_StoreAndApplyIt_SystemFollowsTheDevice()
        {
            Start();
            Assert.True(WaitFor(() => Shell?.CurrentPage is HomePage));
            // The settings toolbar item is found by its Command and fired as a tap would fire it.
            // It must push the SettingPage popup onto the popup stack.
            var settings = Shell.CurrentPage.ToolbarItems.Single(t => t.Command == ((HomeViewModel)Shell.CurrentPage.BindingContext).SettingsCommand);
            ((IMenuItemController)settings).Activate();
            Assert.True(WaitFor(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is SettingPage));
            var popup = (SettingPage)PopupNavigation.Instance.PopupStack.Last();
            // Checking a radio button stores and applies the theme at once, with no save step;
            // closing the popup must remove it from the stack.
            popup.FindByName<RadioButton>("RadioButtonDark").IsChecked = true;
            Assert.Equal("Dark", Preferences.Get("Theme", null));
            Assert.Equal(OSAppTheme.Dark, App.UserAppTheme);
            Run(((SettingViewModel)popup.BindingContext).CloseCommand.ExecuteAsync);
            Assert.DoesNotContain(popup, PopupNavigation.Instance.PopupStack);

            // Route "ThemePage" opens the full theme page. With System chosen, MainBackground must
            // follow HeadlessPlatform's requested theme, "#ffffff" before Dark is requested and
            // "#303030" after.
            var page = Open<ThemePage>(() => Shell.GoToAsync("ThemePage"));
            page.FindByName<RadioButton>("RadioButtonSystem").IsChecked = true;
            Assert.Equal("Auto", Preferences.Get("Theme", null));
            Assert.Equal("#ffffff", App.Resources["MainBackground"]);
            HeadlessPlatform.SetRequestedTheme(OSAppTheme.Dark);
            Assert.True(WaitFor(() => (string)App.Resources["MainBackground"] == "#303030"));
            Assert.Equal(OSAppTheme.Dark, App.RequestedTheme);
        }

        [Fact]
        public void Theme_EachChoiceIsStoredAsTheTextTheThemeReads()
        {
            Activity();
            var page = Open<ThemePage>(() => Shell.GoToAsync("ThemePage"));
            // System is stored as "Auto", the text the theme code reads, while Light and Dark keep
            // their own names.
            foreach (var (radio, stored) in new[] { ("RadioButtonLight", "Light"), ("RadioButtonDark", "Dark"), ("RadioButtonSystem", "Auto") })
            {
                page.FindByName<RadioButton>(radio).IsChecked = true;
                Assert.Equal(stored, Preferences.Get("Theme", null));
            }
        }

        /// <summary>
        /// Opens Feedback through the main menu. The page must hold exactly one Entry and one
        /// Editor, which are handed back for typing.
        /// </summary>
        FeedbackViewModel Feedback(ConnectViewModel activity, out Entry email, out Editor detail)
        {
            var menu = (MainMenuViewModel)Open<MainMenuPage>(activity.MainMenuCommand.ExecuteAsync).BindingContext;
            var page = Open<FeedbackPage>(menu.IssueCommand.ExecuteAsync);
            email = Tree(page).OfType<Entry>().Single();
            detail = Tree(page).OfType<Editor>().Single();
            return (FeedbackViewModel)page.BindingContext;
        }

        static void Send(FeedbackViewModel feedback) => Run(feedback.SendFeedbackCommand.ExecuteAsync);

        [Fact]
        public void Feedback_SignedOut_ServerHoldsItAndThePageThanks()
        {
            var feedback = Feedback(Activity(), out var email, out var detail);
            email.Text = "sam@example.org";
            // Spaces around the detail must be trimmed before sending. A signed-out sender leaves
            // the held Email null.
            detail.Text = "  The map is wrong  ";

            Send(feedback);

            Assert.True(feedback.Success);
            var held = Store.Feedback.Single();
            Assert.Equal(("sam@example.org", "The map is wrong", (string)null), (held.Feedback.FeedbackEmail, held.Feedback.FeedbackDetails, held.Email));
        }

        [Fact]
        public void Feedback_SignedIn_SendsTheMessageUnderTheAccount()
        {
            var feedback = Feedback(SignedIn(), out _, out var detail);
            detail.Text = "Thanks";

            Send(feedback);

            Assert.True(feedback.Success);
            // Signed in, the held feedback carries the account's email even though nothing was
            // typed into the e-mail entry.
            Assert.Equal(Email, Store.Feedback.Single().Email);
        }

        [Fact]
        public void Feedback_EmptyOrInvalidFields_ShowTheirErrorsOnceLeftAndSendNothing()
        {
            var feedback = Feedback(Activity(), out var email, out var detail);
            // Both error labels exist from the start but are hidden. errors[0] is taken as the
            // e-mail error because it comes first in tree order.
            var errors = Tree(Shell.CurrentPage).OfType<Label>().Where(l => l.Text == "Please enter a valid email address." || l.Text == "Please enter a message.").ToList();
            Assert.Equal(2, errors.Count);
            Assert.DoesNotContain(errors, l => l.IsVisible);

            // The user enters the e-mail field, types and leaves it: the platform moves the focus.
            void Focus(bool focused) => email.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, focused);
            Focus(true);
            email.Text = "not-an-address";
            // While the field is focused, an invalid address still counts as valid; leaving the
            // field runs the check and shows the e-mail error.
            Assert.True(feedback.EmailValid);
            Focus(false);
            Assert.True(errors[0].IsVisible);
            detail.Text = "Hello";
            Send(feedback);

            // Refocusing resets EmailValid to true, yet sending an empty address must still show
            // the e-mail error.
            Focus(true);
            Assert.True(feedback.EmailValid);
            email.Text = "";
            Send(feedback);
            Assert.True(errors[0].IsVisible);

            email.Text = "sam@example.org";
            // A message of one space counts as empty, so ValidMsg turns false.
            detail.Text = " ";
            Send(feedback);
            Assert.False(feedback.ValidMsg);

            // None of the three invalid sends may reach the server or set Success.
            Assert.Empty(Store.Feedback);
            Assert.False(feedback.Success);
        }

        [Fact]
        public void Feedback_NotReceived_ShowsNoThanks()
        {
            var feedback = Feedback(Activity(), out var email, out var detail);
            email.Text = "sam@example.org";
            detail.Text = "Hello";
            // StopAsync runs on the thread pool, and the test blocks until it ends, so the server
            // is down before the send; Success must stay false.
            System.Threading.Tasks.Task.Run(() => Server.StopAsync()).Wait();

            Send(feedback);

            Assert.False(feedback.Success);
        }

        [Fact]
        public void Help_ShowsTheTopicsQuestionsAndAnswers_TipsApart()
        {
            var menu = (MainMenuViewModel)Open<MainMenuPage>(Activity().MainMenuCommand.ExecuteAsync).BindingContext;
            var help = (FAQListViewModel)Open<FAQListPage>(menu.FAQCommand.ExecuteAsync).BindingContext;

            // Help lists every topic except those for Platform 1 and topic 6. Topic 6's questions
            // and answers appear instead as the tips, mapped to Id and Text.
            Assert.True(WaitFor(() => !help.IsBusy));
            var topics = Store.Topics.Where(t => t.Platform != 1).ToList();
            Assert.Equal(topics.Where(t => t.TopicID != 6).Select(t => t.TopicTitle), help.FAQItems.Select(t => t.Title));
            Assert.True(help.ShowTips);
            Assert.Equal(topics.Single(t => t.TopicID == 6).Items.Select(i => (i.FAQQuestion, i.FAQAnswer)), help.Tips.QandAs.Select(i => (i.Id, i.Text)));
        }

        [Fact]
        public void Country_FromMenu_FilterChooseAndStore_MenuShowsIt()
        {
            var menu = (MainMenuViewModel)Open<MainMenuPage>(Activity().MainMenuCommand.ExecuteAsync).BindingContext;
            var page = Open<CountryPage>(menu.CountryCommand.ExecuteAsync);
            var country = (CountryViewModel)page.BindingContext;
            // The list must load more than one country before filtering. "germ" must narrow it to
            // one, Germany, stored with code DEU.
            Assert.True(WaitFor(() => country.CountryList?.Count > 1));

            page.FindByName<Entry>("searchBar").Text = "germ";
            Assert.True(WaitFor(() => country.CountryList.Count == 1));
            // The country is selected through the CollectionView named cview. OK must store the
            // name and code in the Barrel and return to the menu, which then shows the new
            // country.
            page.FindByName<CollectionView>("cview").SelectedItem = country.CountryList[0];
            Run(country.OkCommand.ExecuteAsync);

            Assert.True(WaitFor(() => Shell.CurrentPage is MainMenuPage));
            Assert.Equal(("Germany", "DEU"), (Barrel.Current.Get<string>("countryName"), Barrel.Current.Get<string>("countryCode")));
            Assert.True(WaitFor(() => menu.CountryTxt == "Germany"));
        }

        [Fact]
        public void Logon_WrongPassword_FailsWithTheServersRefusal()
        {
            // The app must stay on LoginPage with LoginFailed and no token. The "" default makes
            // Get return "" whether the key is empty or absent.
            var login = SignIn(Activity(), "wrong");

            Assert.True(login.LoginFailed);
            Assert.True(Shell.CurrentPage is LoginPage);
            Assert.Equal("", Preferences.Get("authToken", ""));
        }

        [Fact]
        public void Logon_EmptyPassword_FailsWithoutAHandshake()
        {
            // An empty password must fail before the app opens any session on the server, so
            // Store.Sessions stays empty.
            var login = SignIn(Activity(), "");

            Assert.True(login.LoginFailed);
            Assert.Empty(Store.Sessions);
        }

        [Fact]
        public void LapsedStatus_IsValidatedAgainWithTheServer()
        {
            // With LogStatus emptied, the app checks the sign-in again, and the server's session
            // now holds a token the app lacks. Settings must show signed out, and LogStatus must
            // be stored as "false".
            var activity = SignedIn();
            Barrel.Current.Empty("LogStatus");
            Store.Sessions.Values.Single().Token = "revoked";

            Run(activity.SettingsCommand.ExecuteAsync);

            Assert.True(WaitFor(() => Shell.CurrentPage is SettingsPage));
            Assert.False(((SettingsViewModel)Shell.CurrentPage.BindingContext).LoggedIn);
            Assert.Equal("false", Barrel.Current.Get<string>("LogStatus"));
        }

        [Fact]
        public void StaleToken_IsRefused()
        {
            var activity = SignedIn();
            // After sign-out, the old session and token are put back along with a ten-minute
            // LogStatus of "true". The server no longer holds that session, so the tab's reload
            // must leave CVCount at "0".
            var (session, token) = (Preferences.Get("sessionID", null), Preferences.Get("authToken", null));
            var menu = (MainMenuViewModel)Open<MainMenuPage>(activity.MainMenuCommand.ExecuteAsync).BindingContext;
            Run(menu.SignOutCommand.ExecuteAsync);
            Preferences.Set("sessionID", session);
            Preferences.Set("authToken", token);
            Barrel.Current.Add("LogStatus", "true", TimeSpan.FromMinutes(10));

            Run(() => Shell.Navigation.PopAsync());

            Assert.True(WaitFor(() => Shell.CurrentPage is ConnectPage && !activity.IsBusy));
            Assert.Equal("0", activity.CVCount);
        }
    }
}
