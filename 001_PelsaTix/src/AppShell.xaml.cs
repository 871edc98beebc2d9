/*
 * Sets up the app's Shell. The constructor loads the XAML layout, registers route names for pages
 * so Shell navigation can reach them by string, and then acts on three optional launch arguments.
 * A non-empty message is shown as a long popup after a short delay, a non-empty job ID pushes a
 * job detail page, and a non-empty saved-search ID pushes that saved search's job list.
 */
using System;
using System.Threading.Tasks;
using PelsaTix.Helpers;
using PelsaTix.Resources.Custom;
using PelsaTix.Views;
using PelsaTix.Views.Help;
using PelsaTix.Views.MainMenu;
using PelsaTix.Views.Setting;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelsaTix
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Maintainability", "CA1506:Avoid excessive class coupling", Justification = "<Pending>")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppShell : CustomShell
    {
        public AppShell(string msg, string jobID, string ssID)
        {
            InitializeComponent();

            // Route strings must match exactly the names other code passes when navigating,
            // because Shell resolves pages by these registered names.
            Routing.RegisterRoute("JobDetailPage", typeof(JobDetailPage));
            Routing.RegisterRoute("LoginPage", typeof(LoginPage));
            Routing.RegisterRoute("SearchPage", typeof(SearchPage));
            Routing.RegisterRoute("SettingsPage", typeof(SettingsPage));
            Routing.RegisterRoute("SavedSearchesCustomTab", typeof(SavedSearchesCustomTab));
            Routing.RegisterRoute("SearchHistoryPage", typeof(SearchHistoryPage));
            Routing.RegisterRoute("AddSavedSearchPage", typeof(AddSavedSearchPage));
            Routing.RegisterRoute("EditSavedSearchPage", typeof(EditSavedSearchPage));
            Routing.RegisterRoute("SavedJobsPage", typeof(SavedJobsPage));
            Routing.RegisterRoute("CVListPage", typeof(CVListPage));
            Routing.RegisterRoute("JobApplyPage", typeof(JobApplyPage));
            Routing.RegisterRoute("AnswerQuestionPage", typeof(AnswerQuestionPage));
            Routing.RegisterRoute("CVSelectPage", typeof(CVSelectPage));
            Routing.RegisterRoute("FeedbackPage", typeof(FeedbackPage));
            // "SettingPage" and "SettingsPage" are separate routes mapped to different page types,
            // so a one-letter slip navigates to the other page.
            Routing.RegisterRoute("SettingPage", typeof(SettingPage));
            Routing.RegisterRoute("FAQListPage", typeof(FAQListPage));
            Routing.RegisterRoute("FAQItemPage", typeof(FAQItemPage));
            Routing.RegisterRoute("EmailJobPage", typeof(EmailJobPage));
            Routing.RegisterRoute("CountrySelectPage", typeof(CountrySelectPage));
            Routing.RegisterRoute("RecentAppsPage", typeof(RecentAppsPage));
            Routing.RegisterRoute("DisplayMessagePage", typeof(DisplayMessagePage));
            Routing.RegisterRoute("FauxNotificationPage", typeof(FauxNotificationPage));
            Routing.RegisterRoute("SortListPage", typeof(SortListPage));
            Routing.RegisterRoute("ThemePage", typeof(ThemePage));
            Routing.RegisterRoute("CountryPage", typeof(CountryPage));
            Routing.RegisterRoute("MainMenuPage", typeof(MainMenuPage));
            Routing.RegisterRoute("HomePage", typeof(HomePage));

            // The popup call is not awaited, so the constructor returns and the pushes below run
            // before the message appears.
            if (!string.IsNullOrEmpty(msg))
                popup(msg);

            if (!string.IsNullOrEmpty(jobID))
                Navigation.PushAsync(new JobDetailPage(jobID, false));

            // Neither push is awaited, so when both IDs are set this saved-search list is pushed
            // after the job detail page.
            if (!string.IsNullOrEmpty(ssID))
                Navigation.PushAsync(new SavedSearchJobListPage(ssID, true));
        }

        //Delay so the shell is loaded before the popup is shown.
        #pragma warning disable AsyncFixer03 // Fire & forget async void methods
        public async void popup(string msg)
        #pragma warning restore AsyncFixer03 // Fire & forget async void methods
        {
            // Any exception thrown after this await escapes an async void method, so no caller can
            // catch it.
            await Task.Delay(600);
            Popup.StartPopupLong(msg);
        }

        protected override void OnAppearing()
        {
            // Adds nothing beyond the base Shell's appearing handling.
            base.OnAppearing();
        }
    }
}
