/*
 * Drives a job application screen: it loads an application form's questions from a web service,
 * lets the user answer required and optional questions and pick a CV on other pages, validates the
 * result and posts it as DataContractSerializer XML. The LoggedIn flag chooses between two paths.
 * A guest gets the form from Get and submits through Apply. A signed-in user gets it from AuthGet,
 * also has a CV list fetched, and submits through AuthApply with salted-hash headers built from
 * stored preferences. Edit pages receive a JobApplyModel whose question lists are copies, and the
 * second constructor rebuilds the screen from such a model, using its EditType to decide how
 * validation text is written. MonkeyCache Barrel entries carry state between screens:
 * LoginToApply, LastCVSelected, LoggedOutLastApp, AppliedJobId and SavedJobs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using PelsaTix.Models;
using PelsaTix.Views;
using MonkeyCache.FileStore;
using MvvmHelpers;
using MvvmHelpers.Commands;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;
using Task = System.Threading.Tasks.Task;
using com.lanvoto.JobAppService;

namespace PelsaTix.ViewModels
{
    /// <summary>
    /// Bindable state for the application screen. JobApp holds the form and answers, CV holds the
    /// chosen CV, and the Has and Answered flags summarise progress; each setter raises
    /// PropertyChanged with the property's own name.
    /// </summary>
    public class JobApplyViewModel : ViewModelBase
    {
        /// <summary>
        /// Names the part of the application an edit page was opened for. The second constructor
        /// reads it from the returned model to decide whether required-question checks write
        /// message text and whether the optional section counts as answered.
        /// </summary>
        public enum EnumAppEditType { Req, Op, CV };

        /// <summary>
        /// The application being built: job ID and title, the parsed form detail, the split
        /// question lists and the CV. Question handlers pass copies of its questions to edit pages,
        /// but they pass the same CV object.
        /// </summary>
        JobApplyModel _jobapp;
        public JobApplyModel JobApp
        {
            get { return _jobapp; }
            set
            {
                _jobapp = value;
                OnPropertyChanged("JobApp");
            }
        }

        private ObservableCollection<QuestionModel> _questions;
        public ObservableCollection<QuestionModel> Questions
        {
            get { return _questions; }
            set
            {
                _questions = value;
                OnPropertyChanged("Questions");
            }
        }

        /// <summary>
        /// In the signed-in path GetAppAuth attaches this same object to JobApp. GetCVList replaces
        /// it with the remembered CV when that CV is still in the user's list.
        /// </summary>
        private CVModel _cv;
        public CVModel CV
        {
            get { return _cv; }
            set
            {
                _cv = value;
                OnPropertyChanged("CV");
            }
        }

        /// <summary>
        /// Label text such as "3 Optional Questions". It is recomputed from the optional-question
        /// count when the form loads and when the view model is rebuilt.
        /// </summary>
        private string _opTitle;
        public string OpTitle
        {
            get { return _opTitle; }
            set
            {
                _opTitle = value;
                OnPropertyChanged("OpTitle");
            }
        }

        public string JobTitle { get; set; }

        /// <summary>
        /// True when the signed-in user has at least one stored CV, or when the view model is
        /// rebuilt from a returned model. Guests get it set to false and no CV list is fetched for
        /// them.
        /// </summary>
        private bool _hasCV;
        public bool HasCV
        {
            get { return _hasCV; }
            set
            {
                _hasCV = value;
                OnPropertyChanged("HasCV");
            }
        }

        /// <summary>
        /// Set to true when any required question has a non-empty answer. Nothing in this class
        /// sets it back to false, so once raised it stays raised for the life of the instance.
        /// </summary>
        private bool _hasReqAnswer;
        public bool HasReqAnswer
        {
            get { return _hasReqAnswer; }
            set
            {
                _hasReqAnswer = value;
                OnPropertyChanged("HasReqAnswer");
            }
        }

        /// <summary>
        /// Set to true by any non-empty optional answer, and also forced to true after returning
        /// from an optional edit. Like HasReqAnswer, it is never reset here.
        /// </summary>
        private bool _hasOpAnswer;
        public bool HasOpAnswer
        {
            get { return _hasOpAnswer; }
            set
            {
                _hasOpAnswer = value;
                OnPropertyChanged("HasOpAnswer");
            }
        }

        /// <summary>
        /// Whether every required question has an answer. It is recomputed on load, on rebuild and
        /// by ValidateQs at submit. With no required questions the loaders leave it true.
        /// </summary>
        private bool _reqQsAnswered;
        public bool ReqQsAnswered
        {
            get { return _reqQsAnswered; }
            set
            {
                _reqQsAnswered = value;
                OnPropertyChanged("ReqQsAnswered");
            }
        }

        /// <summary>
        /// True once a CV with a name is attached or the remembered CV is restored. ValidateCV
        /// recomputes it on submit.
        /// </summary>
        private bool _cvAnswered;
        public bool CvAnswered
        {
            get { return _cvAnswered; }
            set
            {
                _cvAnswered = value;
                OnPropertyChanged("CvAnswered");
            }
        }

        /// <summary>
        /// Both constructors create the same set of commands, each wrapping one handler below, so a
        /// rebuilt view model binds the same way as a fresh one.
        /// </summary>
        public AsyncCommand LoginCommand { get; }
        public AsyncCommand SubmitCommand { get; }
        public AsyncCommand<QuestionModel> QuestionCommand { get; }
        public AsyncCommand<QuestionModel> ReqQuestionCommand { get; }
        public AsyncCommand<QuestionModel> OpQuestionCommand { get; }
        public AsyncCommand CVCommand { get; }

        public AsyncCommand PrivacyPolicyCommand { get; }
        public AsyncCommand NoAnswersReqQsCommand { get; }
        public AsyncCommand NoAnswersOpQsCommand { get; }

        /// <summary>
        /// Starts a fresh application for a job ID. IsBusy stays raised until GetApp or GetAppAuth
        /// clears it at the end of its form load.
        /// </summary>
        public JobApplyViewModel(string jobId, string jobTitle)
        {
            IsBusy = true;

            JobApp = new JobApplyModel(jobId, jobTitle);
            CV = new CVModel();

            // CheckLoginStatus must run before LoggedIn is read, because that flag picks the
            // endpoint and decides whether CVs are fetched.
            CheckLoginStatus();
            if (LoggedIn)
            {
                // GetCVList and GetAppAuth run at the same time. Each one sets its own properties
                // and both attach a restored CV to the application, so neither relies on the other
                // finishing first.
                new Task(GetCVList).Start();
                new Task(() => { GetAppAuth(jobId); }).Start();
            }
            else
            {
                // Guests have no stored CVs, so only the form is fetched and HasCV is false from
                // the start.
                HasCV = false;
                new Task(() => { GetApp(jobId); }).Start();
            }

            LoginCommand = new AsyncCommand(OnLoginClicked);
            SubmitCommand = new AsyncCommand(OnSubmitClick);
            QuestionCommand = new AsyncCommand<QuestionModel>(OnQuestionClicked);
            ReqQuestionCommand = new AsyncCommand<QuestionModel>(OnReqQuestionClicked);
            OpQuestionCommand = new AsyncCommand<QuestionModel>(OnOpQuestionClicked);
            CVCommand = new AsyncCommand(OnCVClicked);
            PrivacyPolicyCommand = new AsyncCommand(PrivacyPolicy);
            NoAnswersReqQsCommand = new AsyncCommand(NoAnswersReqQsClick);
            NoAnswersOpQsCommand = new AsyncCommand(NoAnswersOpQsClick);

            Title = "Job Application";

            // Any leftover LoginToApply entry is removed, so OnAppearing reloads only for a flag
            // written after this view model was created.
            Barrel.Current.Empty("LoginToApply");
        }

        /// <summary>
        /// Rebuilds the screen from a model returned by a question or CV page, so nothing is
        /// fetched and every flag comes from the model's lists. Setting CV.Valid to true clears any
        /// invalid mark that ValidateCV left on the shared CV object.
        /// </summary>
        public JobApplyViewModel(JobApplyModel model)
        {
            IsBusy = true;

            JobApp = model;
            CV = JobApp.CV;
            CV.Valid = true;

            LoginCommand = new AsyncCommand(OnLoginClicked);
            SubmitCommand = new AsyncCommand(OnSubmitClick);
            CVCommand = new AsyncCommand(OnCVClicked);
            PrivacyPolicyCommand = new AsyncCommand(PrivacyPolicy);
            QuestionCommand = new AsyncCommand<QuestionModel>(OnQuestionClicked);
            ReqQuestionCommand = new AsyncCommand<QuestionModel>(OnReqQuestionClicked);
            OpQuestionCommand = new AsyncCommand<QuestionModel>(OnOpQuestionClicked);
            NoAnswersReqQsCommand = new AsyncCommand(NoAnswersReqQsClick);
            NoAnswersOpQsCommand = new AsyncCommand(NoAnswersOpQsClick);

            Title = "Job Application";
            HasCV = true;

            // A CV counts as chosen only when it has a name. With an empty name, CvAnswered keeps
            // its default of false.
            if (!string.IsNullOrEmpty(CV.Name))
            {
                CvAnswered = true;
            }

            // Message text is written only when the returning edit was on required questions.
            // After an optional or CV edit, ValidateQs(true) computes the flag without setting
            // Validation, so required questions the user did not visit get no message.
            if (JobApp.EditType == EnumAppEditType.Req)
            {
                ReqQsAnswered = ValidateQs(false);
            }
            else
            {
                ReqQsAnswered = ValidateQs(true);
            }

            // One non-empty answer is enough to raise the flag, and these loops never lower it. If
            // ReqQuestions holds one answered and two empty questions, HasReqAnswer is true.
            foreach (QuestionModel qs in JobApp.ReqQuestions)
            {
                if (!string.IsNullOrEmpty(qs.CurrentAnswer))
                {
                    HasReqAnswer = true;
                }
            }

            foreach (QuestionModel qs in JobApp.OpQuestions)
            {
                if (!string.IsNullOrEmpty(qs.CurrentAnswer))
                {
                    HasOpAnswer = true;
                }
            }

            // Coming back from an optional edit marks the optional section as answered, even when
            // every optional answer is empty.
            if (JobApp.EditType == EnumAppEditType.Op)
            {
                HasOpAnswer = true;
            }

            OpTitle = $"{JobApp.OpQuestions.Count} Optional Questions";

            IsBusy = false;

            Barrel.Current.Empty("LoginToApply");

            // Remembers the chosen CV's ID, so a later GetCVList can preselect it. A CV given as a
            // file without an Id is not remembered.
            if (!string.IsNullOrEmpty(CV.Id))
            {
                Barrel.Current.Add("LastCVSelected", CV.Id, TimeSpan.Zero);
            }
        }

        /// <summary>
        /// Runs each time the page shows. When a LoginToApply entry is present and the user is now
        /// signed in, the signed-in loads run again on the existing JobApp, so the form and CVs
        /// switch to the account's data.
        /// </summary>
        public void OnAppearing()
        {
            CheckLoginStatus();

            base.OnAppearing();

            if (Barrel.Current.Get<bool>("LoginToApply"))
            {
                // The entry is removed before reloading, so each flag triggers at most one reload.
                // If the user is still a guest, the flag is still consumed.
                Barrel.Current.Empty("LoginToApply");
                if (LoggedIn)
                {
                    new Task(GetCVList).Start();
                    new Task(() => { GetAppAuth(JobApp.JobID); }).Start();

                }
            }
        }

        public void OnDissapearing()
        {
        }

        /// <summary>
        /// Opens the login page only for guests. For a signed-in user the command does nothing.
        /// </summary>
        async Task OnLoginClicked()
        {
            if (!LoggedIn)
                await Shell.Current.GoToAsync("LoginPage");
        }

        /// <summary>
        /// Validates the answers and CV, builds a JobAppFormPost, serializes it to XML and sends it
        /// through AuthApply or Apply depending on LoggedIn. Success updates the cache and closes
        /// the page. Failure or invalid input shows a popup and leaves the form as filled.
        /// </summary>
        async Task OnSubmitClick()
        {

            // ValidateQs(false) writes a message onto each failing required question. ValidateCV
            // marks the CV invalid when it has no name. Both checks run before the combined test,
            // so both sets of marks appear together.
            ReqQsAnswered = ValidateQs(false);
            CvAnswered = ValidateCV();

            if (ReqQsAnswered && CvAnswered)
            {
                // Only non-empty answers are sent, each keyed by its question Code. Required
                // answers come first, then optional ones, in list order.
                List<Answer> answers = new List<Answer>();

                //Save Questions
                for (int i = 0; i < JobApp.ReqQuestions.Count; i++)
                {
                    QuestionModel q = JobApp.ReqQuestions[i];
                    if (!string.IsNullOrEmpty(q.CurrentAnswer))
                    {
                        answers.Add(new Answer { Code = q.Code, Text = q.CurrentAnswer });
                    }
                }

                for (int i = 0; i < JobApp.OpQuestions.Count; i++)
                {
                    QuestionModel q = JobApp.OpQuestions[i];
                    if (!string.IsNullOrEmpty(q.CurrentAnswer))
                    {
                        answers.Add(new Answer { Code = q.Code, Text = q.CurrentAnswer });
                    }
                }

                //Save CV
                CVItem cv = new CVItem();
                // A CV already stored on the server is sent by its ID alone. Otherwise the file
                // content is sent inline as Base64 together with its file name.
                if (!string.IsNullOrEmpty(JobApp.CV.Id))
                {
                    cv.CVID = JobApp.CV.Id;
                }
                else
                {
                    cv.Base64Content = JobApp.CV.Base64;
                    cv.Filename = JobApp.CV.FileName;
                }

                JobAppFormPost post = new JobAppFormPost();
                post.BrandID = 1;
                post.JobID = JobApp.JobID;
                post.Campaign = "MobileApp";
                post.CampaignMedium = AppInfo.VersionString;
                // Platform and OS version are joined with no separator, for example "Android"
                // followed directly by the version string.
                post.CampaignSource = $"{DeviceInfo.Platform}{DeviceInfo.VersionString}";
                post.Answers = answers.ToArray();
                post.CV = cv;

                //Serialize
                string appXml;
                // The post is written into a memory stream and the stream is rewound before
                // reading. Without the Seek, ReadToEnd would start at the end and return an empty
                // string.
                using (var ms = new MemoryStream())
                {
                    DataContractSerializer s = new DataContractSerializer(typeof(JobAppFormPost));
                    s.WriteObject(ms, post);
                    ms.Seek(0, SeekOrigin.Begin);
                    using (var sr = new StreamReader(ms))
                    {
                        appXml = sr.ReadToEnd();
                    }
                }

                if (LoggedIn)
                {
                    if (await AuthApply(appXml))
                    {
                        // Broadcasts "JobApply" with true, removes the Barrel entry keyed by the
                        // job ID and records AppliedJobId. CheckIsInSavedJobs is awaited before
                        // PopAsync, so the saved list is updated before navigation leaves this
                        // page.
                        MessagingCenter.Send<object, bool>(this, "JobApply", true);
                        Barrel.Current.Empty(JobApp.JobID);
                        Barrel.Current.Add("AppliedJobId", JobApp.JobID, TimeSpan.Zero);

                        await CheckIsInSavedJobs(JobApp.JobID);

                        await Application.Current.MainPage.Navigation.PopAsync();
                    }
                    else
                    {
                        // A failed post keeps the page open with all answers intact, so submitting
                        // again resends the same data.
                        Helpers.Popup.StartPopup("Application Failed");
                    }
                }
                else
                {
                    var success = await Apply(appXml);
                    
                    // The guest's XML is stored whether or not the post succeeded. GetApp reads it
                    // back through SetLoggedOutAppQs to prefill answers on later guest forms,
                    // matching by question Code.
                    Barrel.Current.Add("LoggedOutLastApp", appXml, TimeSpan.Zero);
                    
                    if (success)
                    {
                        MessagingCenter.Send<object, bool>(this, "JobApply", true);
                        Barrel.Current.Empty(JobApp.JobID);
                        Barrel.Current.Add("AppliedJobId", JobApp.JobID, TimeSpan.Zero);

                        await CheckIsInSavedJobs(JobApp.JobID);
                        
                        await Application.Current.MainPage.Navigation.PopAsync();
                    }
                    else
                    {
                        Helpers.Popup.StartPopup("Application Failed");
                    }
                }
            }
            else
            {
                // Reached when a required answer or the CV check fails. The per-question messages
                // written by ValidateQs show which answers to fix.
                Helpers.Popup.StartPopup("This Job Application is not valid, please check all your answers and try again");
            }
        }

        /// <summary>
        /// Marks the saved job with the given ID as already applied. The SavedJobs text is parsed
        /// with DataContractSerializer, ordered newest first by DateSaved, has Selected and
        /// ShowNormal reset on every item and has the matching item flagged, then is written back
        /// under the same key. Without a SavedJobs entry nothing is written. IsBusy is lowered at
        /// the end either way.
        /// </summary>
        async Task CheckIsInSavedJobs(string id)
        {
            ObservableCollection<SavedJobModel> list = new ObservableCollection<SavedJobModel>();
            List<SavedJobModel> sortedList = new List<SavedJobModel>();
            if (Barrel.Current.Exists("SavedJobs"))
            {

                string jsonSavedJobs = Barrel.Current.Get<string>("SavedJobs");

                List<SavedJobModel> savedJobs;
                using (MemoryStream stream = new MemoryStream(new UTF8Encoding().GetBytes(jsonSavedJobs)))
                {
                    DataContractSerializer serializer = new DataContractSerializer(typeof(List<SavedJobModel>));
                    savedJobs = (List<SavedJobModel>)serializer.ReadObject(stream);
                }

                // The stored order becomes newest-first as a side effect. Matching is by Id on
                // every item, so two entries with the same Id would both be flagged.
                sortedList = savedJobs.OrderByDescending(x => x.DateSaved).ToList();
                foreach (SavedJobModel job in sortedList)
                {
                    job.Selected = false;
                    job.ShowNormal = false;
                }

                list = new ObservableCollection<SavedJobModel>(sortedList);

                foreach (var item in list)
                {
                    if(item.Id == id)
                    {
                        item.AlreadyApplied = true;
                    }
                }

                //Save updated list in barrel
                string updatedJobs = null;
                // Serialized the same way as the application post: write into a memory stream,
                // rewind, then read the whole stream back as text.
                using (var ms = new MemoryStream())
                {
                    DataContractSerializer s = new DataContractSerializer(typeof(List<SavedJobModel>));
                    s.WriteObject(ms, list);
                    ms.Seek(0, SeekOrigin.Begin);
                    using (var sr = new StreamReader(ms))
                    {
                        updatedJobs = sr.ReadToEnd();
                    }
                }

                Barrel.Current.Add("SavedJobs", updatedJobs, TimeSpan.Zero);
            }

            IsBusy = false;
        }

        /// <summary>
        /// Opens the answer page on the clicked question over a copy of the combined question list.
        /// Each copy is a new QuestionModel built from Code, Text, CurrentAnswer, Options and
        /// Required only, so Validation is not carried over. The CV object itself is shared, not
        /// copied.
        /// </summary>
        async Task OnQuestionClicked(QuestionModel q)
        {
            List<QuestionModel> optionQuestions = new List<QuestionModel>();

            foreach (QuestionModel qq in JobApp.Questions)
            {
                optionQuestions.Add(new QuestionModel()
                {
                    Code = qq.Code,
                    Text = qq.Text,
                    CurrentAnswer = qq.CurrentAnswer,
                    Options = qq.Options,
                    Required = qq.Required
                });
            }

            JobApplyModel temp = new JobApplyModel(JobApp.JobID, JobApp.JobTitle);
            temp.Questions = new ObservableCollection<QuestionModel>(optionQuestions);
            temp.CV = JobApp.CV;

            // The clicked question's Code tells the page which question to start on.
            await Application.Current.MainPage.Navigation.PushAsync(new AnswerQuestionPage(temp, q.Code, true));
        }

        /// <summary>
        /// Like OnQuestionClicked, but passes required and optional lists separately and tags the
        /// model Req. The rebuilt view model therefore writes required-question messages on return.
        /// </summary>
        async Task OnReqQuestionClicked(QuestionModel q)
        {
            List<QuestionModel> optionQuestions = new List<QuestionModel>();

            foreach (QuestionModel qq in JobApp.ReqQuestions)
            {
                optionQuestions.Add(new QuestionModel()
                {
                    Code = qq.Code,
                    Text = qq.Text,
                    CurrentAnswer = qq.CurrentAnswer,
                    Options = qq.Options,
                    Required = qq.Required
                });
            }

            List<QuestionModel> optionalQuestions = new List<QuestionModel>();

            foreach (QuestionModel qq in JobApp.OpQuestions)
            {
                optionalQuestions.Add(new QuestionModel()
                {
                    Code = qq.Code,
                    Text = qq.Text,
                    CurrentAnswer = qq.CurrentAnswer,
                    Options = qq.Options,
                    Required = qq.Required
                });
            }

            JobApplyModel temp = new JobApplyModel(JobApp.JobID, JobApp.JobTitle);
            temp.EditType = EnumAppEditType.Req;
            // Questions is a new collection over the same QuestionModel objects bound here, not
            // copies. ReqQuestions and OpQuestions hold the copies.
            temp.Questions = new ObservableCollection<QuestionModel>(JobApp.Questions);
            temp.ReqQuestions = new ObservableCollection<QuestionModel>(optionQuestions);
            temp.OpQuestions = new ObservableCollection<QuestionModel>(optionalQuestions);
            temp.CV = JobApp.CV;

            await Application.Current.MainPage.Navigation.PushAsync(new AnswerQuestionPage(temp, q.Code, true));
        }

        /// <summary>
        /// Same copying as the required-question handler, but tagged Op. On return the rebuilt view
        /// model checks required questions silently and marks the optional section answered.
        /// </summary>
        async Task OnOpQuestionClicked(QuestionModel q)
        {
            List<QuestionModel> optionQuestions = new List<QuestionModel>();

            foreach (QuestionModel qq in JobApp.ReqQuestions)
            {
                optionQuestions.Add(new QuestionModel()
                {
                    Code = qq.Code,
                    Text = qq.Text,
                    CurrentAnswer = qq.CurrentAnswer,
                    Options = qq.Options,
                    Required = qq.Required
                });
            }

            List<QuestionModel> optionalQuestions = new List<QuestionModel>();

            foreach (QuestionModel qq in JobApp.OpQuestions)
            {
                optionalQuestions.Add(new QuestionModel()
                {
                    Code = qq.Code,
                    Text = qq.Text,
                    CurrentAnswer = qq.CurrentAnswer,
                    Options = qq.Options,
                    Required = qq.Required
                });
            }

            JobApplyModel temp = new JobApplyModel(JobApp.JobID, JobApp.JobTitle);
            temp.EditType = EnumAppEditType.Op;
            temp.Questions = new ObservableCollection<QuestionModel>(JobApp.Questions);
            temp.ReqQuestions = new ObservableCollection<QuestionModel>(optionQuestions);
            temp.OpQuestions = new ObservableCollection<QuestionModel>(optionalQuestions);
            temp.CV = JobApp.CV;

            await Application.Current.MainPage.Navigation.PushAsync(new AnswerQuestionPage(temp, q.Code, true));
        }

        /// <summary>
        /// Sets EditType on this view model's own JobApp and hands that same object, not a copy, to
        /// the CV page. When offline, it shows the no-internet popup and stays on this page.
        /// </summary>
        async Task OnCVClicked()
        {
            JobApp.EditType = EnumAppEditType.CV;
            if (!IsNotConnected)
            {
                await Application.Current.MainPage.Navigation.PushAsync(new CVSelectPage(JobApp));
            }
            else
            {
                ShowNoInternetPop();
            }
        }

        /// <summary>
        /// Opens the privacy policy page in whichever browser the system prefers.
        /// </summary>
        async Task PrivacyPolicy()
        {
            await Browser.OpenAsync(new Uri("https://careers-portal.example//PolicyView.aspx?t=pp"), BrowserLaunchMode.SystemPreferred);
        }

        /// <summary>
        /// Starts the required-question walk at the first required question, with false as the last
        /// argument where the click handlers pass true. ReqQuestions[0] needs at least one required
        /// question; with an empty list the indexer throws ArgumentOutOfRangeException before
        /// navigation.
        /// </summary>
        async Task NoAnswersReqQsClick()
        {
            List<QuestionModel> optionQuestions = new List<QuestionModel>();

            foreach (QuestionModel qq in JobApp.ReqQuestions)
            {
                optionQuestions.Add(new QuestionModel()
                {
                    Code = qq.Code,
                    Text = qq.Text,
                    CurrentAnswer = qq.CurrentAnswer,
                    Options = qq.Options,
                    Required = qq.Required
                });
            }

            List<QuestionModel> optionalQuestions = new List<QuestionModel>();

            foreach (QuestionModel qq in JobApp.OpQuestions)
            {
                optionalQuestions.Add(new QuestionModel()
                {
                    Code = qq.Code,
                    Text = qq.Text,
                    CurrentAnswer = qq.CurrentAnswer,
                    Options = qq.Options,
                    Required = qq.Required
                });
            }

            JobApplyModel temp = new JobApplyModel(JobApp.JobID, JobApp.JobTitle);
            temp.EditType = EnumAppEditType.Req;
            temp.Questions = new ObservableCollection<QuestionModel>(JobApp.Questions);
            temp.ReqQuestions = new ObservableCollection<QuestionModel>(optionQuestions);
            temp.OpQuestions = new ObservableCollection<QuestionModel>(optionalQuestions);
            temp.CV = JobApp.CV;

            await Application.Current.MainPage.Navigation.PushAsync(new AnswerQuestionPage(temp, temp.ReqQuestions[0].Code, false));
        }

        /// <summary>
        /// Optional counterpart: it is tagged Op and starts at the first optional question. It
        /// needs at least one optional question, or the indexer throws.
        /// </summary>
        async Task NoAnswersOpQsClick()
        {
            List<QuestionModel> optionQuestions = new List<QuestionModel>();

            foreach (QuestionModel qq in JobApp.ReqQuestions)
            {
                optionQuestions.Add(new QuestionModel()
                {
                    Code = qq.Code,
                    Text = qq.Text,
                    CurrentAnswer = qq.CurrentAnswer,
                    Options = qq.Options,
                    Required = qq.Required
                });
            }

            List<QuestionModel> optionalQuestions = new List<QuestionModel>();

            foreach (QuestionModel qq in JobApp.OpQuestions)
            {
                optionalQuestions.Add(new QuestionModel()
                {
                    Code = qq.Code,
                    Text = qq.Text,
                    CurrentAnswer = qq.CurrentAnswer,
                    Options = qq.Options,
                    Required = qq.Required
                });
            }

            JobApplyModel temp = new JobApplyModel(JobApp.JobID, JobApp.JobTitle);
            temp.EditType = EnumAppEditType.Op;
            temp.Questions = new ObservableCollection<QuestionModel>(JobApp.Questions);
            temp.ReqQuestions = new ObservableCollection<QuestionModel>(optionQuestions);
            temp.OpQuestions = new ObservableCollection<QuestionModel>(optionalQuestions);
            temp.CV = JobApp.CV;

            await Application.Current.MainPage.Navigation.PushAsync(new AnswerQuestionPage(temp, temp.OpQuestions[0].Code, false));
        }

        /// <summary>
        /// Reads the last guest submission stored by OnSubmitClick and turns it back into a
        /// JobAppFormPost. It returns null when no XML is stored. It only parses; GetApp applies
        /// the answers.
        /// </summary>
        public JobAppFormPost SetLoggedOutAppQs()
        {
            //Get via Barrel
            string lastApp = Barrel.Current.Get<string>("LoggedOutLastApp");
            
            JobAppFormPost appQs = null;
            if(!string.IsNullOrEmpty(lastApp))
            {
                //Turn App XML into a JobAppFormPost
                using (MemoryStream stream = new MemoryStream(new UTF8Encoding().GetBytes(lastApp)))
                {
                    DataContractSerializer serializer = new DataContractSerializer(typeof(JobAppFormPost));
                    appQs = (JobAppFormPost)serializer.ReadObject(stream);
                }
            }
            
            return appQs;
        }

        /// <summary>
        /// Loads the application form for a guest. The whole body runs on the main thread, so
        /// property changes and popups are raised there; only the requests are awaited off it.
        /// IsBusy is cleared whether the load worked or failed.
        /// </summary>
        async void GetApp(string jobId)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    string appDetailXML = null;
                    // Up to three attempts, repeating only while the result is still null. A
                    // non-null empty string ends the loop and then takes the failure branch. A
                    // fresh HttpWebRequest is built per attempt, with a timeout of 30 000 ms,
                    // which is 30 seconds each.
                    for (int i = 0; (appDetailXML == null && i < 3); i++)
                    {
                        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(
                        "https://careers-portal.example/services/JobAppService.svc/Get?id=" + jobId);
                        request.Timeout = 30000;

                        // Task.Run moves the blocking request off the main thread. The await then
                        // resumes on the main thread, where the rest of the body runs.
                        appDetailXML = await Task.Run(() => SendRequest(request));
                    }
                    if (!string.IsNullOrEmpty(appDetailXML))
                    {
                        JobAppDetail res = null;
                        using (MemoryStream stream = new MemoryStream(new UTF8Encoding().GetBytes(appDetailXML)))
                        {
                            DataContractSerializer serializer = new DataContractSerializer(typeof(JobAppDetail));
                            res = (JobAppDetail)serializer.ReadObject(stream);
                        }

                        // Set Up AppDetail & CV
                        JobApp.AppDetail = res;
                        // Guests start with an empty CVModel that the CV page fills.
                        JobApp.CV = new CVModel();

                        //Check if also saved as a Logged Out Application
                        JobAppFormPost appQs = SetLoggedOutAppQs();

                        // Set up Questions
                        List<QuestionModel> requiredQuestions = new List<QuestionModel>();
                        List<QuestionModel> OptionalQuestions = new List<QuestionModel>();

                        // Null entries in the form list are skipped. Each question is copied into
                        // a new Question with an empty answer; if a saved guest post exists, the
                        // answer with the same Code replaces it. Example: the post holds "Yes" for
                        // a required Q0002, so CurrentAnswer becomes "Yes" and HasReqAnswer turns
                        // true. A form question missing from the post gets null.
                        foreach (Question qs in JobApp.AppDetail.AppForm.Questions)
                        {
                            if (qs != null)
                            {
                                Question tempQ = new Question()
                                {
                                    Code = qs.Code,
                                    CurrentAnswer = "",
                                    Text = qs.Text,
                                    Options = qs.Options,
                                    Required = qs.Required
                                };

                                if(appQs != null)
                                {
                                    var answer = appQs.Answers.Where(z => z.Code == qs.Code).FirstOrDefault();
                                    
                                    tempQ.CurrentAnswer = answer != null ? answer.Text : null;

                                    if (answer != null && !string.IsNullOrEmpty(answer.Text) && qs.Required == true)
                                    {
                                        HasReqAnswer = true;
                                    }
                                    else if (answer != null && !string.IsNullOrEmpty(answer.Text) && qs.Required == false)
                                    {
                                        HasOpAnswer = true;
                                    }
                                }

                                if (tempQ.Required)
                                {
                                    requiredQuestions.Add(new QuestionModel(tempQ));
                                }
                                else
                                {
                                    OptionalQuestions.Add(new QuestionModel(tempQ));
                                }

                                // Set inside the loop, so it ends as the total optional count. A
                                // form with no non-null questions leaves OpTitle unchanged.
                                OpTitle = $"{OptionalQuestions.Count} Optional Questions";
                            }
                        }

                        // Questions places all required questions ahead of optional ones whatever
                        // the form order. Each group keeps the form's order within it.
                        var allQs = requiredQuestions.Concat(OptionalQuestions).ToList();
                        JobApp.Questions = new ObservableCollection<QuestionModel>(allQs);
                        JobApp.ReqQuestions = new ObservableCollection<QuestionModel>(requiredQuestions);
                        JobApp.OpQuestions = new ObservableCollection<QuestionModel>(OptionalQuestions);

                        bool reqQsAnswered = true;

                        // This check looks only for empty answers. It does not apply the Q0006
                        // address check that ValidateQs adds at submit.
                        foreach (QuestionModel qm in JobApp.ReqQuestions)
                        {
                            if (string.IsNullOrEmpty(qm.CurrentAnswer))
                            {
                                reqQsAnswered = false;
                            }
                        }

                        ReqQsAnswered = reqQsAnswered;
                    }
                    else
                    {
                        Helpers.Popup.StartPopup("Failed to get job application details");
                    }
                }
                catch (Exception)
                {
                    System.Console.WriteLine("");
                }

                // Runs after success, after the failure popup and after a caught exception, so the
                // busy state ends in each of those cases.
                IsBusy = false;
            });
        }

        /// <summary>
        /// Signed-in counterpart of GetApp: it uses the same retry, parse and split, also on the
        /// main thread. The request carries x-jsclient and x-jsauth headers, and answers are
        /// prefilled from the server's CurrentAnswer values instead of a saved guest post.
        /// </summary>
        async void GetAppAuth(string jobId)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    string sessionId = null;

                    // Each preference defaults to an empty string, so a missing session ID gives a
                    // zero-length salt.
                    string sid = Preferences.Get("sessionID", string.Empty);
                    string cid = Preferences.Get("clientID", string.Empty);
                    string wt = Preferences.Get("authToken", string.Empty);

                    // generate a random salt
                    byte[] ticks = new byte[sid.Length];
                    // The salt has as many random bytes as the session ID has characters and is
                    // then Base64-encoded and upper-cased. Example: a 12-character ID gives 12
                    // bytes, which is 16 Base64 characters.
                    new RNGCryptoServiceProvider().GetBytes(ticks);

                    string xs = Convert.ToBase64String(ticks).ToUpper();

                    // hash sessionId using sha256
                    using (SHA256Managed sha256 = new SHA256Managed())
                    {
                        var et = sid + xs;
                        // The token is Base64 of SHA-256 over session ID plus salt (32 bytes, 44
                        // characters), with the salt appended as plain text. With a 12-character
                        // ID the token is 44 + 16 = 60 characters.
                        sessionId = Convert.ToBase64String(sha256.ComputeHash(Encoding.Default.GetBytes(et))) + xs;
                    }
                    // x-jsauth has the form token:authToken. A new salt on each method call gives
                    // a different header each time, while the retries below reuse one value.
                    string xa = string.Format("{0}:{1}", sessionId, wt);

                    string appDetailXML = null;
                    for (int i = 0; (appDetailXML == null && i < 3); i++)
                    {
                        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(
                            "https://careers-portal.example/services/JobAppService.svc/AuthGet?id=" + jobId);
                        request.Headers.Add("x-jsclient", cid);
                        request.Headers.Add("x-jsauth", xa);
                        request.Timeout = 30000;

                        appDetailXML = await Task.Run(() => SendRequest(request));
                    }
                    if (!string.IsNullOrEmpty(appDetailXML))
                    {
                        JobAppDetail res = null;
                        using (MemoryStream stream = new MemoryStream(new UTF8Encoding().GetBytes(appDetailXML)))
                        {
                            DataContractSerializer serializer = new DataContractSerializer(typeof(JobAppDetail));
                            res = (JobAppDetail)serializer.ReadObject(stream);
                        }

                        // Set Up AppDetail & CV
                        JobApp.AppDetail = res;
                        // This is the view model's CV object, which starts as the empty CVModel
                        // made by the first constructor.
                        JobApp.CV = CV;

                        // Set up Questions
                        List<QuestionModel> requiredQuestions = new List<QuestionModel>();
                        List<QuestionModel> OptionalQuestions = new List<QuestionModel>();

                        foreach (Question qs in JobApp.AppDetail.AppForm.Questions)
                        {
                            if (qs != null)
                            {
                                Question tempQ = new Question()
                                {
                                    Code = qs.Code,
                                    CurrentAnswer = qs.CurrentAnswer,
                                    Text = qs.Text,
                                    Options = qs.Options,
                                    Required = qs.Required
                                };

                                // A non-empty server answer raises the required or optional flag
                                // according to the question's Required value.
                                if (!string.IsNullOrEmpty(qs.CurrentAnswer) && qs.Required == true)
                                {
                                    HasReqAnswer = true;
                                }
                                else if (!string.IsNullOrEmpty(qs.CurrentAnswer) && qs.Required == false)
                                {
                                    HasOpAnswer = true;
                                }

                                if (tempQ.Required)
                                {
                                    requiredQuestions.Add(new QuestionModel(tempQ));
                                }
                                else
                                {
                                    OptionalQuestions.Add(new QuestionModel(tempQ));
                                }

                                OpTitle = $"{OptionalQuestions.Count} Optional Questions";
                            }
                        }

                        var allQs = requiredQuestions.Concat(OptionalQuestions).ToList();
                        JobApp.Questions = new ObservableCollection<QuestionModel>(allQs);
                        JobApp.ReqQuestions = new ObservableCollection<QuestionModel>(requiredQuestions);
                        JobApp.OpQuestions = new ObservableCollection<QuestionModel>(OptionalQuestions);

                        bool reqQsAnswered = true;

                        foreach (QuestionModel qm in JobApp.ReqQuestions)
                        {
                            if (string.IsNullOrEmpty(qm.CurrentAnswer))
                            {
                                reqQsAnswered = false;
                            }
                        }

                        ReqQsAnswered = reqQsAnswered;
                    }
                    else
                    {
                        Helpers.Popup.StartPopup("Failed to get job application details");
                    }
                }
                catch (Exception)
                {
                    System.Console.WriteLine("");
                }

                IsBusy = false;
            });
        }

        /// <summary>
        /// Fetches the signed-in user's CVs, sets HasCV from whether any exist, and restores the CV
        /// remembered under LastCVSelected if it is still in the list. It is not posted to the main
        /// thread and calls SendRequest directly, so it blocks the task it runs on. HasCV is set
        /// after the try block, so a failure leaves it false.
        /// </summary>
        public async void GetCVList()
        {
            bool hasCVs = false;
            string sessionId = null;
            string sid = Preferences.Get("sessionID", string.Empty);
            string cid = Preferences.Get("clientID", string.Empty);
            string wt = Preferences.Get("authToken", string.Empty);

            // generate a random salt
            byte[] ticks = new byte[sid.Length];
            new RNGCryptoServiceProvider().GetBytes(ticks);

            string xs = Convert.ToBase64String(ticks).ToUpper();

            // hash sessionId using sha256
            using (SHA256Managed sha256 = new SHA256Managed())
            {
                var et = sid + xs;
                sessionId = Convert.ToBase64String(sha256.ComputeHash(Encoding.Default.GetBytes(et))) + xs;
            }
            string xa = string.Format("{0}:{1}", sessionId, wt);

            try
            {
                String listXML = null;
                // string.Format with no arguments returns the URL unchanged.
                String url = string.Format("https://careers-portal.example/services/CVService.svc/List");
                for (int i = 0; (listXML == null && i < 3); i++)
                {
                    HttpWebRequest cvreq = (HttpWebRequest)WebRequest.Create(url);
                    cvreq.Headers.Add("x-jsclient", cid);
                    cvreq.Headers.Add("x-jsauth", xa);
                    cvreq.Timeout = 30000;

                    listXML = SendRequest(cvreq);
                }
                if (!string.IsNullOrEmpty(listXML))
                {
                    com.LanvoTo.CVService.CVItem[] temp;
                    using (MemoryStream stream = new MemoryStream(new UTF8Encoding().GetBytes(listXML)))
                    {
                        DataContractSerializer serializer = new DataContractSerializer(typeof(com.LanvoTo.CVService.CVItem[]));
                        temp = (com.LanvoTo.CVService.CVItem[])serializer.ReadObject(stream);
                    }
                    List<com.LanvoTo.CVService.CVItem> list = new List<com.LanvoTo.CVService.CVItem>(temp);

                    if (list.Count > 0)
                    {
                        hasCVs = true;
                    }

                    // Only a non-empty remembered ID is looked up. An ID that is no longer in the
                    // list leaves the current CV and CvAnswered as they were.
                    string lastSelected = Barrel.Current.Get<string>("LastCVSelected");
                    if (!string.IsNullOrEmpty(lastSelected))
                    {
                        var cv = list.Where(x => x.CVID == lastSelected).FirstOrDefault();
                        if (cv != null)
                        {
                            CV = new CVModel(cv);
                            // GetAppAuth may have attached the empty CV to the application already.
                            JobApp.CV = CV;
                            CvAnswered = true;
                        }
                    }
                }
            }
            catch (Exception)
            {
                System.Console.WriteLine("");
            }

            HasCV = hasCVs;
        }

        /// <summary>
        /// Posts the application XML with the same salted headers as GetAppAuth and reads a
        /// JobAppFormResult. It returns false at once when every attempt gives null or empty text.
        /// After a caught exception it returns AppliedSuccess of the fresh JobAppFormResult created
        /// before the try.
        /// </summary>
        public async Task<bool> AuthApply(string appXml)
        {
            bool postSuccess;
            String url = "https://careers-portal.example/services/JobAppService.svc/AuthApply";

            string sessionId = null;
            string sid = Preferences.Get("sessionID", string.Empty);
            string cid = Preferences.Get("clientID", string.Empty);
            string wt = Preferences.Get("authToken", string.Empty);

            // generate a random salt
            byte[] ticks = new byte[sid.Length];
            new RNGCryptoServiceProvider().GetBytes(ticks);

            string xs = Convert.ToBase64String(ticks).ToUpper();

            // hash sessionId using sha256
            using (SHA256Managed sha256 = new SHA256Managed())
            {
                var et = sid + xs;
                sessionId = Convert.ToBase64String(sha256.ComputeHash(Encoding.Default.GetBytes(et))) + xs;
            }
            string xa = string.Format("{0}:{1}", sessionId, wt);

            String result = null;

            JobAppFormResult temp = new JobAppFormResult();

            try
            {
                for (int i = 0; (result == null && i < 3); i++)
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                    request.Method = "POST";
                    request.ContentType = "text/xml";
                    request.Headers.Add("x-jsclient", cid);
                    request.Headers.Add("x-jsauth", xa);
                    request.Timeout = 30000;

                    // The body is written on every attempt because each attempt uses a new
                    // request. Disposing the writer closes the request stream, and that must
                    // happen before the response is read.
                    using (StreamWriter writer = new StreamWriter(request.GetRequestStream()))
                    {
                        writer.Write(appXml);
                    }
                    result = SendRequest(request);
                }
                if (!string.IsNullOrEmpty(result))
                {
                    using (MemoryStream stream = new MemoryStream(new UTF8Encoding().GetBytes(result)))
                    {
                        DataContractSerializer serializer = new DataContractSerializer(typeof(JobAppFormResult));
                        temp = (JobAppFormResult)serializer.ReadObject(stream);
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                Console.WriteLine("");
            }

            postSuccess = temp.AppliedSuccess;
            return postSuccess;
        }

        /// <summary>
        /// Guest counterpart of AuthApply: the same POST, retry and result parsing, without the
        /// client and auth headers.
        /// </summary>
        public async Task<bool> Apply(string appXml)
        {
            bool postSuccess;
            String url = "https://careers-portal.example/services/JobAppService.svc/Apply";

            String result = null;

            JobAppFormResult temp = new JobAppFormResult();

            try
            {
                for (int i = 0; (result == null && i < 3); i++)
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                    request.Method = "POST";
                    request.ContentType = "text/xml";

                    request.Timeout = 30000;
                    using (StreamWriter writer = new StreamWriter(request.GetRequestStream()))
                    {
                        writer.Write(appXml);
                    }
                    request.Timeout = 30000;
                    result = SendRequest(request);
                }
                if (!string.IsNullOrEmpty(result))
                {
                    using (MemoryStream stream = new MemoryStream(new UTF8Encoding().GetBytes(result)))
                    {
                        DataContractSerializer serializer = new DataContractSerializer(typeof(JobAppFormResult));
                        temp = (JobAppFormResult)serializer.ReadObject(stream);
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                Console.WriteLine("");
            }

            postSuccess = temp.AppliedSuccess;
            return postSuccess;
        }

        /// <summary>
        /// Checks the required questions in ReqQuestions and returns false if any has an empty
        /// answer, or if Q0006 does not hold a valid address. noTxt set to true suppresses
        /// Validation messages. Earlier messages are never cleared here; ClearQsValidation does
        /// that.
        /// </summary>
        public bool ValidateQs(bool noTxt)
        {
            bool retVal = true;
            foreach (QuestionModel q in JobApp.ReqQuestions)
            {
                if (q.Required)
                {
                    // Q0006 must also parse as a mail address. Trace: an empty answer first gets
                    // "Please enter a valid address", then the empty check below overwrites it
                    // with "Answer is required". An answer of "abc" keeps the address message.
                    if (q.Code == "Q0006")
                    {
                        if (string.IsNullOrEmpty(q.CurrentAnswer) || !IsEmailValid(q.CurrentAnswer))
                        {
                            if(!noTxt)
                            {
                                q.Validation = "Please enter a valid address";
                            }
                            retVal = false;
                        }
                    }

                    if (string.IsNullOrEmpty(q.CurrentAnswer))
                    {
                        if(!noTxt)
                        {
                            q.Validation = "Answer is required";
                        }
                        retVal = false;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// A CV with no name fails. Both CV and JobApp.CV are marked invalid, which covers the case
        /// where they are different objects. On success nothing is set, so a Valid left false stays
        /// false until something resets it, such as the second constructor.
        /// </summary>
        public bool ValidateCV()
        {
            bool retVal = true;
            if (string.IsNullOrEmpty(JobApp.CV.Name))
            {
                retVal = false;
                CV.Valid = false;
                JobApp.CV.Valid = false;
            }
            return retVal;
        }

        /// <summary>
        /// Clears Validation on every item of JobApp.Questions. After a form load these are the
        /// same objects as in ReqQuestions and OpQuestions, so all messages are cleared.
        /// </summary>
        public void ClearQsValidation()
        {
            if(JobApp.Questions.Count > 0)
            {
                foreach (QuestionModel q in JobApp.Questions)
                {
                    q.Validation = null;
                }
            }
        }

        public bool IsEmailValid(string email)
        {
            try
            {
                MailAddress m = new MailAddress(email);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
