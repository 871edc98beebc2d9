/*
 * Drives the job screens end to end: each fact starts the app through AppTest, reaches an advert
 * from a link passed to MainActivity.OnNewIntent, then acts through the pages' view models and
 * named controls. It checks the outcome in three places: the server's Store, the Barrel cache and
 * the toast texts. The private helpers must run in order, since each waits for the state the next
 * one needs. OpenJob starts the app only when none runs, LoadedJob and OpenForm wait for IsBusy to
 * clear, and Returned waits for a new JobApplyPage binding context after a child page closes.
 * Every wait uses WaitFor with the shared timeout, so a page that never appears fails an assertion
 * instead of hanging.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HeadlessForms;
using MonkeyCache.FileStore;
using PelsaTix.Droid;
using PelsaTix.ViewModels;
using PelsaTix.Views;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace PelsaTix.Tests
{
    public class JobsTests : AppTest
    {
        /// <summary>
        /// Waits until the shell's current page is a T, then returns it. The null-conditional
        /// covers a MainPage that is not yet a Shell.
        /// </summary>
        T Page<T>() where T : Page
        {
            Assert.True(WaitFor(() => Shell?.CurrentPage is T), typeof(T).Name + " not shown");
            return (T)Shell.CurrentPage;
        }

        /// <summary>
        /// Reads only the named element's own IsVisible, so an element hidden by a hidden ancestor
        /// still counts as shown.
        /// </summary>
        static bool Shows(Page page, string name) => page.FindByName<VisualElement>(name).IsVisible;

        /// <summary>
        /// Selects the tab by its exact title. Single throws if no tab, or more than one, has that
        /// title.
        /// </summary>
        ConnectViewModel ActivityTab()
        {
            Shell.CurrentItem.CurrentItem = Shell.CurrentItem.Items.Single(tab => tab.Title == "Activity");
            return (ConnectViewModel)Page<ConnectPage>().BindingContext;
        }

        /// <summary>
        /// Signs in along the path a user takes: start, wait for HomePage, open login from the
        /// Activity tab, fill the named entries, run the login command.
        /// </summary>
        void SignIn()
        {
            Start();
            Page<HomePage>();
            var activity = ActivityTab();
            // Run pumps the main loop on this thread until the command's task ends or the timeout
            // passes.
            Run(activity.LoginCommand.ExecuteAsync);
            var login = Page<LoginPage>();
            login.FindByName<Entry>("Email").Text = "user@example.com";
            login.FindByName<Entry>("Password").Text = "Secret1!";
            Run(((LoginViewModel)login.BindingContext).LoginCommand.ExecuteAsync);
            // Waits for both the return to ConnectPage and the LoggedIn flag, so later steps start
            // from a signed-in view model.
            Assert.True(WaitFor(() => Shell.CurrentPage is ConnectPage && activity.LoggedIn));
        }

        // A link to the job, as the phone hands it to the app.
        JobDetailPage OpenJob(string id)
        {
            // A later link in the same fact reuses the running app, so saved jobs and cached
            // answers carry over between adverts.
            if (App == null)
            {
                Start();
                Page<HomePage>();
            }
            MainActivity.OnNewIntent(new Uri("https://lanvotoandroidapp/job?" + id));
            return LoadedJob();
        }

        // The job page once its advert has loaded off the main thread.
        JobDetailPage LoadedJob()
        {
            var detail = Page<JobDetailPage>();
            // The page can be current before its advert has loaded, so callers read labels only
            // after IsBusy is back to false.
            Assert.True(WaitFor(() => !((JobDetailViewModel)detail.BindingContext).IsBusy));
            return detail;
        }

        JobApplyViewModel OpenForm(JobDetailPage detail)
        {
            // Reads the parameter from the Apply button's own binding, so the command gets the
            // same value a tap would send.
            Run(() => ((JobDetailViewModel)detail.BindingContext).ApplyCommand.ExecuteAsync((string)detail.FindByName<Button>("ApplyButton").CommandParameter));
            var form = (JobApplyViewModel)Page<JobApplyPage>().BindingContext;
            Assert.True(WaitFor(() => !form.IsBusy));
            return form;
        }

        // The form once a child page has handed the application back.
        JobApplyViewModel Returned(JobApplyViewModel before)
        {
            // Returning puts a new view model on JobApplyPage, so the wait compares against the
            // old one. The 150 ms pump then lets queued main-loop work run before the new view
            // model is read.
            Assert.True(WaitFor(() => Shell.CurrentPage is JobApplyPage page && page.BindingContext != before));
            Pump(150);
            return (JobApplyViewModel)Shell.CurrentPage.BindingContext;
        }

        // The standard form's required questions: eligible (option), notice period (option), e-mail (text).
        JobApplyViewModel AnswerRequired(JobApplyViewModel form, string email)
        {
            // Answers the required questions in order: option 0 and option 3 give Yes and 1 month
            // in the later submit, and the third question takes the e-mail. The IsEmail check
            // makes a change in question order fail here, not at submit.
            Run(form.NoAnswersReqQsCommand.ExecuteAsync);
            var page = Page<AnswerQuestionPage>();
            var answer = (AnswerQuestionViewModel)page.BindingContext;
            Run(() => answer.QuestionOptionCommand.ExecuteAsync(answer.QuestionOptions[0]));
            Run(answer.NextCommand.ExecuteAsync);
            Run(() => answer.QuestionOptionCommand.ExecuteAsync(answer.QuestionOptions[3]));
            Run(answer.NextCommand.ExecuteAsync);
            Assert.True(answer.IsEmail);
            page.FindByName<Entry>("CustomEntryEmail").Text = email;
            Run(answer.SaveCommand.ExecuteAsync);
            return Returned(form);
        }

        AnswerCVViewModel OpenCVs(JobApplyViewModel form)
        {
            Run(form.CVCommand.ExecuteAsync);
            return (AnswerCVViewModel)Page<CVSelectPage>().BindingContext;
        }

        /// <summary>
        /// Writes size bytes that repeat 0 to 255, since the byte cast wraps, and makes the file
        /// the picker's next result. For example, 2097153 is one byte over 2 MB (2 × 1024 × 1024 +
        /// 1).
        /// </summary>
        string PickFile(string name, int size)
        {
            var path = Path.Combine(DataFolder, name);
            File.WriteAllBytes(path, Enumerable.Range(0, size).Select(i => (byte)i).ToArray());
            FilePicker.SetPickedFile(path);
            return path;
        }

        JobApplyViewModel UploadCV(JobApplyViewModel form, string name)
        {
            // At 3000 bytes the file is well under 2 MB, so only the extension in name decides
            // whether it is accepted.
            PickFile(name, 3000);
            Run(OpenCVs(form).UploadCVCommand.ExecuteAsync);
            return Returned(form);
        }

        /// <summary>
        /// Flattens the logical tree depth first, each element before its children, which fixes the
        /// order TapStar searches in.
        /// </summary>
        static IEnumerable<Element> Tree(Element e) => new[] { e }.Concat(((IElementController)e).LogicalChildren.SelectMany(Tree));

        // The star on the advert: while off, a tap saves the job; while on, a tap unsaves it.
        static void TapStar(JobDetailPage detail)
        {
            // The star is taken to be the first visible view with a tap recognizer. Any visible
            // tappable view earlier in the tree would be tapped instead, and Single throws if the
            // star has two recognizers.
            var star = Tree(detail).OfType<View>().First(v => v.IsVisible && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any());
            star.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(star);
        }

        [Fact]
        public void JobDetail_FromALink_ShowsTheAdvert()
        {
            var detail = OpenJob("100101");

            Assert.Equal("Senior .NET Developer", detail.FindByName<Label>("title").Text);
            Assert.Equal("Brightwave Software", detail.FindByName<Label>("company").Text);
            Assert.Equal("Permanent", detail.FindByName<Label>("jobType").Text);
            // The description keeps its HTML markup, so line breaks arrive as <br> tags.
            Assert.Contains("<br>", detail.FindByName<Label>("Description").Text);
            Assert.True(Shows(detail, "ApplyContain"));
            Assert.False(Shows(detail, "ExternalApplyContain"));
            Assert.False(Shows(detail, "NotAvailable"));
        }

        [Fact]
        public void SaveJob_FromDetail_KeepsItWithItsTypeAndUnsaveDropsIt()
        {
            var detail = OpenJob("100103");
            var vm = (JobDetailViewModel)detail.BindingContext;

            TapStar(detail);
            Assert.True(vm.IsSaved);
            // SavedJobs is read as one string, so Contains checks a substring: here the job type,
            // and after the second tap the id.
            Assert.Contains("Contract", Barrel.Current.Get<string>("SavedJobs"));
            Assert.True(WaitFor(() => Toasts.Contains("Saved")));

            TapStar(detail);
            Assert.False(vm.IsSaved);
            Assert.DoesNotContain("100103", Barrel.Current.Get<string>("SavedJobs"));
        }

        [Fact]
        public void SavedJobs_ListNewestFirst_OpenRemoveAndClearAll()
        {
            // Saving in this order, with a short pump between saves, gives the newest-first list
            // 100103, 100102, 100101.
            foreach (var id in new[] { "100101", "100102", "100103" })
            {
                TapStar(OpenJob(id));
                Pump(20);
            }
            Run(ActivityTab().SavedJobsCommand.ExecuteAsync);
            var page = Page<SavedJobsPage>();
            var vm = (SavedJobsViewModel)page.BindingContext;
            Assert.True(WaitFor(() => !vm.IsBusy));
            Assert.Equal(new[] { "100103", "100102", "100101" }, vm.SavedJobs.Select(j => j.Id));

            Run(() => vm.SearchSelectCommand.ExecuteAsync(vm.SavedJobs[1]));
            Assert.Equal("Junior Web Developer", LoadedJob().FindByName<Label>("title").Text);
            Run(() => Shell.Navigation.PopAsync());
            // After popping back from the advert, the list's busy state is awaited before it is
            // indexed again.
            Assert.True(WaitFor(() => !vm.IsBusy));

            Run(() => vm.RemoveSavedJobCommand.ExecuteAsync(vm.SavedJobs[0]));
            Assert.DoesNotContain("100103", Barrel.Current.Get<string>("SavedJobs"));

            // Clear all is the second child of the page's title-view grid. Its tap raises a
            // confirmation, which the headless platform records in Alerts, and afterwards the
            // SavedJobs key is gone from Barrel.
            var clearAll = (View)((Grid)Shell.GetTitleView(page)).Children[1];
            clearAll.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(clearAll);
            Assert.True(WaitFor(() => !vm.HasSaved));
            Assert.Contains(HeadlessPlatform.Alerts, a => a.Message == "Are you sure you want to remove all saved jobs");
            Assert.False(Barrel.Current.Exists("SavedJobs"));
        }

        // The advert's share popup; sharing ends once the popup's answer has been handled.
        EmailJobPage SharePopup(string id, out System.Threading.Tasks.Task sharing)
        {
            var detail = OpenJob(id);
            // The command's task is kept without awaiting it, so the popup can be driven while
            // sharing is still running.
            sharing = ((JobDetailViewModel)detail.BindingContext).ShareJobCommand.ExecuteAsync();
            Assert.True(WaitFor(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is EmailJobPage));
            return (EmailJobPage)PopupNavigation.Instance.PopupStack.Last();
        }

        [Fact]
        public void ShareJob_ChecksTheAddressAndTheServerMailsIt()
        {
            var popup = SharePopup("100101", out var sharing);
            var vm = (EmailJobViewModel)popup.BindingContext;

            // An invalid address must leave the popup on the stack after 100 ms of pumping.
            popup.FindByName<Entry>("Email").Text = "not an address";
            vm.OkCommand.Execute(null);
            Pump(100);
            Assert.Contains(popup, PopupNavigation.Instance.PopupStack);

            popup.FindByName<Entry>("Email").Text = "friend@example.org";
            vm.OkCommand.Execute(null);
            // Success is checked on both sides: the toast in the app, and one MailsSent record
            // with the job id and recipient on the server.
            Assert.True(WaitFor(() => sharing.IsCompleted && Toasts.Contains("The job details have been emailed.")));
            var mail = Assert.Single(Store.MailsSent);
            Assert.Equal(("100101", "friend@example.org"), (mail.JobID, mail.Recipient));
        }

        [Fact]
        public void ShareJob_NotSent_SaysSoInsteadOfEmailed()
        {
            var popup = SharePopup("100101", out var sharing);
            popup.FindByName<Entry>("Email").Text = "friend@example.org";
            // Stopping the server before OK makes the send fail, so the failure toast must appear
            // and the success toast must not.
            System.Threading.Tasks.Task.Run(() => Server.StopAsync()).Wait();

            ((EmailJobViewModel)popup.BindingContext).OkCommand.Execute(null);

            Assert.True(WaitFor(() => sharing.IsCompleted && Toasts.Contains("Failed to email the job details")));
            Assert.DoesNotContain("The job details have been emailed.", Toasts);
        }

        [Fact]
        public void ExternalApply_OpensTheEmployersFormInTheBrowser()
        {
            var detail = OpenJob("100107");
            Assert.True(Shows(detail, "ExternalApplyContain"));

            Run(((JobDetailViewModel)detail.BindingContext).ExternalApplyCommand.ExecuteAsync);

            Assert.Contains("https://careers.oakleaf-retail.example/jobs/100107", Browser.Opened);
        }

        [Fact]
        public void GuestApply_WithAnsweredQuestionsAndAnUploadedCV_TheServerHoldsIt()
        {
            var detail = OpenJob("100101");
            // A guest fills in the required and optional answers and uploads a CV before
            // submitting.
            var form = AnswerRequired(OpenForm(detail), "guest@example.net");
            Assert.True(form.HasReqAnswer && form.ReqQsAnswered);
            Assert.False(form.HasOpAnswer);
            Run(form.NoAnswersOpQsCommand.ExecuteAsync);
            var optional = Page<AnswerQuestionPage>();
            optional.FindByName<Editor>("Detail").Text = "I like .NET";
            Run(((AnswerQuestionViewModel)optional.BindingContext).SaveCommand.ExecuteAsync);
            form = Returned(form);
            var file = PickFile("My CV.pdf", 3000);
            Run(OpenCVs(form).UploadCVCommand.ExecuteAsync);
            form = Returned(form);
            // The form shows the CV name without its extension, while the server receives the full
            // file name.
            Assert.Equal("My CV", form.JobApp.CV.Name);

            Run(form.SubmitCommand.ExecuteAsync);

            var app = Assert.Single(Store.Applications);
            Assert.Null(app.Email);
            // The answer codes arrive in question order, required then optional. A guest
            // application carries no e-mail of its own, and the base64 content must decode to the
            // exact bytes written.
            Assert.Equal("Q0001=Yes Q0002=1 month Q0006=guest@example.net Q0003=I like .NET", string.Join(" ", app.Post.Answers.Select(a => a.Code + "=" + a.Text)));
            Assert.Equal("My CV.pdf", app.Post.CV.Filename);
            Assert.Equal(File.ReadAllBytes(file), Convert.FromBase64String(app.Post.CV.Base64Content));
            // After submitting, the same JobDetailPage instance is current again and shows
            // greenBanner.
            Assert.Same(detail, Page<JobDetailPage>());
            Assert.True(Shows(detail, "greenBanner"));
        }

        [Fact]
        public void SignedInApply_WithAStoredCV_ShowsUnderRecentApplications()
        {
            SignIn();
            var form = OpenForm(OpenJob("100103"));
            // A signed-in form loads the user's stored CVs, so answering waits for both LoggedIn
            // and HasCV.
            Assert.True(WaitFor(() => form.LoggedIn && form.HasCV));
            form = AnswerRequired(form, "user@example.com");
            var cvs = OpenCVs(form);
            // Two stored CVs are listed. Choosing My CV sends its id cv1001 rather than any
            // uploaded content.
            Assert.True(WaitFor(() => cvs.CvList.Count == 2 && !cvs.IsBusy));
            Run(() => cvs.CVCommand.ExecuteAsync(cvs.CvList.Single(cv => cv.Name == "My CV")));
            Run(cvs.SaveCommand.ExecuteAsync);
            form = Returned(form);

            Run(form.SubmitCommand.ExecuteAsync);

            var app = Assert.Single(Store.Applications);
            Assert.Equal(("user@example.com", "cv1001"), (app.Email, app.Post.CV.CVID));
            Page<JobDetailPage>();
            Run(ActivityTab().RecentAppsCommand.ExecuteAsync);
            var recent = (RecentAppsViewModel)Page<RecentAppsPage>().BindingContext;
            Assert.True(WaitFor(() => !recent.IsBusy));
            Assert.True(recent.HasApps);
            Assert.Equal("IT Support Analyst", Assert.Single(recent.AppList).Title);

            // The next form starts with the CV chosen last, in the application it sends.
            form = OpenForm(OpenJob("100101"));
            Assert.True(WaitFor(() => form.HasCV));
            Assert.Equal("cv1001", form.JobApp.CV.Id);
        }

        [Fact]
        public void CVList_ListsTheUsersCVsAndDeletesOne()
        {
            SignIn();
            Run(ActivityTab().CVListCommand.ExecuteAsync);
            var vm = (CVListViewModel)Page<CVListPage>().BindingContext;
            Assert.True(WaitFor(() => !vm.IsBusy));
            // The list order is Short CV then My CV. Deleting index 0 must leave cv1001 both in
            // the view model and in the Store.
            Assert.Equal(new[] { "Short CV", "My CV" }, vm.CvList.Select(cv => cv.Name));

            Run(() => vm.DeleteCVCommand.ExecuteAsync(vm.CvList[0]));

            Assert.Equal("My CV", Assert.Single(vm.CvList).Name);
            Assert.Equal("cv1001", Assert.Single(Store.CVs).CVID);
        }

        [Fact]
        public void JobNoLongerAdvertised_ShowsNotAvailableAndLeavesSavedJobs()
        {
            // The job is saved, then removed from the Store and its cached advert emptied from
            // Barrel, so the next open cannot use the cache. The page then shows NotAvailable and
            // the job leaves SavedJobs.
            TapStar(OpenJob("100102"));
            Store.Jobs.RemoveAll(j => j.JobID == "100102");
            Barrel.Current.Empty(key: "100102");

            var detail = OpenJob("100102");

            Assert.True(Shows(detail, "NotAvailable"));
            Assert.False(Shows(detail, "Available"));
            Assert.DoesNotContain("100102", Barrel.Current.Get<string>("SavedJobs"));
        }

        [Fact]
        public void SavedJobs_DropsJobsPostedMoreThanNineDaysAgo()
        {
            // Of the two saved jobs, only 100109 must remain once the saved list has loaded.
            TapStar(OpenJob("100109"));
            TapStar(OpenJob("100504"));

            Run(ActivityTab().SavedJobsCommand.ExecuteAsync);
            var vm = (SavedJobsViewModel)Page<SavedJobsPage>().BindingContext;
            Assert.True(WaitFor(() => !vm.IsBusy));

            Assert.Equal("100109", Assert.Single(vm.SavedJobs).Id);
        }

        [Fact]
        public void Submit_RequiredQuestionLeftEmpty_IsBlocked()
        {
            // A CV is uploaded but no question is answered, so every required question carries the
            // validation message and nothing reaches the Store.
            var form = UploadCV(OpenForm(OpenJob("100101")), "cv.docx");

            Run(form.SubmitCommand.ExecuteAsync);

            Assert.Empty(Store.Applications);
            Assert.All(form.JobApp.ReqQuestions, q => Assert.Equal("Answer is required", q.Validation));
            Assert.True(WaitFor(() => Toasts.Any(t => t.StartsWith("This Job Application is not valid"))));
        }

        [Fact]
        public void Submit_EmailQuestionWithoutAnAddress_IsBlocked()
        {
            // The address has no @ sign, so the e-mail question Q0006 must show the address
            // message and the submit must not reach the server.
            var form = UploadCV(AnswerRequired(OpenForm(OpenJob("100101")), "guest at example"), "cv.txt");

            Run(form.SubmitCommand.ExecuteAsync);

            Assert.Empty(Store.Applications);
            Assert.Equal("Please enter a valid address", form.JobApp.ReqQuestions.Single(q => q.Code == "Q0006").Validation);
        }

        [Fact]
        public void UploadCV_WrongTypeOrOverTwoMegabytes_IsRefused()
        {
            var cvs = OpenCVs(OpenForm(OpenJob("100101")));

            // The two picks run in turn on the same page: the .exe is refused for its type and the
            // 2097153-byte file for its size. Neither sets a CV name, and the page stays current.
            PickFile("cv.exe", 3000);
            Run(cvs.UploadCVCommand.ExecuteAsync);
            PickFile("cv.pdf", 2097153);
            Run(cvs.UploadCVCommand.ExecuteAsync);

            Assert.True(WaitFor(() => Toasts.Contains("The chosen file is bigger than 2MB")));
            Assert.Contains("The chosen file was not in a suitable format", Toasts);
            Assert.Null(cvs.JobApp.CV.Name);
            Assert.IsType<CVSelectPage>(Shell.CurrentPage);
        }

        // A server slow to send the form: the page stays busy and the app keeps answering meanwhile.
        [Fact]
        public void Apply_ServerSlowToAnswer_TheAppKeepsAnsweringUntilTheFormComes()
        {
            var detail = OpenJob("100101");
            JobApplyViewModel form;
            // The lock on Store is held across the apply and a 500 ms pump. The pump must return
            // within 5 seconds with the form still busy, and the form must load once the lock is
            // released.
            lock (Store)
            {
                Run(() => ((JobDetailViewModel)detail.BindingContext).ApplyCommand.ExecuteAsync("Developer"));
                form = (JobApplyViewModel)Page<JobApplyPage>().BindingContext;
                var clock = System.Diagnostics.Stopwatch.StartNew();
                Pump(500);
                Assert.True(clock.Elapsed < TimeSpan.FromSeconds(5) && form.IsBusy);
            }
            Assert.True(WaitFor(() => !form.IsBusy && form.JobApp.ReqQuestions.Count > 0));
        }

        [Fact]
        public void GuestApply_KeepsItsAnswersForTheNextForm()
        {
            // After a successful guest submit, the next form (for job 100103) must start with the
            // required questions answered and the same address in Q0006.
            var form = UploadCV(AnswerRequired(OpenForm(OpenJob("100101")), "guest@example.net"), "cv.pdf");
            Run(form.SubmitCommand.ExecuteAsync);
            Assert.Single(Store.Applications);

            var next = OpenForm(OpenJob("100103"));

            Assert.True(next.HasReqAnswer && next.ReqQsAnswered);
            Assert.Equal("guest@example.net", next.JobApp.ReqQuestions.Single(q => q.Code == "Q0006").CurrentAnswer);
        }

        [Fact]
        public void Submit_ServerRefuses_SaysApplicationFailed()
        {
            var form = UploadCV(AnswerRequired(OpenForm(OpenJob("100101")), "guest@example.net"), "cv.pdf");
            // The job is removed from the Store after its form has loaded, so the submit is
            // refused. The app must then show Application Failed and stay on the form.
            Store.Jobs.RemoveAll(j => j.JobID == "100101");

            Run(form.SubmitCommand.ExecuteAsync);

            Assert.Empty(Store.Applications);
            Assert.True(WaitFor(() => Toasts.Contains("Application Failed")));
            Assert.IsType<JobApplyPage>(Shell.CurrentPage);
        }
    }
}
