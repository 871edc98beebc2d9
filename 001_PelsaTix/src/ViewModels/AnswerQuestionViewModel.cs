using MvvmHelpers;
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using System.Threading.Tasks;
using PelsaTix.Helpers;
using PelsaTix.Services;
using PelsaTix.Models;
using Rg.Plugins.Popup.Extensions;
using MvvmHelpers.Commands;
using System.Linq;
using PelsaTix.Resources.TextResourcing;
using PelsaTix.Pages;
using HtmlLabel.Forms.Plugin.Abstractions;
using System.Net.Mail;

namespace PelsaTix.ViewModels
{
    /// <summary>
    /// View model for answering an application's questions one at a time. It edits the shared
    /// question list on JobApp in place and sends it back when saving.
    /// </summary>
    public class AnswerQuestionViewModel : ViewModelBase
    {
        public AnswerQuestionViewModel(JobApplyModel mod, string chosenQ, bool hasPreset)
        {
            PreviousCommand = new AsyncCommand(Previous);
            NextCommand = new AsyncCommand(Next);
            SaveCommand = new AsyncCommand(SaveQ);
            QuestionOptionCommand = new AsyncCommand<SelectableItem>(SelectQuestionOption);
            HasPreset = hasPreset;

            JobApp = mod;
            Title = "Job Application";
            // Questions becomes the same list instance as ReqQuestions or OpQuestions, depending
            // on the edit type, so edits made through Questions also change that source list.
            if (JobApp.EditType == JobApplyViewModel.EnumAppEditType.Req)
            {
                JobApp.Questions = JobApp.ReqQuestions;
                IsReq = true;
            }
            else
            {
                JobApp.Questions = JobApp.OpQuestions;
            }
            // If no question has the chosen code, this is null, and the following dereferences
            // throw.
            ChosenQuestion = JobApp.Questions.Where(x => x.Code == chosenQ).FirstOrDefault();
            // QCount is fixed when the page opens; the progress calculation divides by it.
            QCount = mod.Questions.Count();
            // Show is true only while the current question has a non-empty answer.
            if (!string.IsNullOrEmpty(ChosenQuestion.CurrentAnswer))
            {
                Show = true;
            }
            else
            {
                Show = false;
            }
            SetPrevNext();
            SetMultLine();
            QuestionOptions = new ObservableCollection<SelectableItem>();

            // A question with no options is answered through the text box; otherwise each
            // non-empty option becomes a selectable item, and the one equal to the current answer
            // is marked selected.
            if (ChosenQuestion.Options == null)
            {
                // ShowTxtBox is not set to false on the options path here; it relies on the
                // field's default value.
                ShowTxtBox = true;
                TxtBoxVal = ChosenQuestion.CurrentAnswer;
            }
            else
            {
                foreach (string item in ChosenQuestion.Options)
                {
                    if (!string.IsNullOrEmpty(item))
                    {
                        if (ChosenQuestion.CurrentAnswer == item)
                        {
                            QuestionOptions.Add(new SelectableItem(item, item, true));
                        }
                        else
                        {
                            QuestionOptions.Add(new SelectableItem(item, item, false));
                        }
                    }
                }
            }
        }

        #region Variables
        /// <summary>
        /// The selectable options of the currently chosen question
        /// </summary>
        private ObservableCollection<SelectableItem> _questionOptions;
        /// <summary>
        /// The currently chosen question model to be edited
        /// </summary>
        private QuestionModel _chosenQuestion;
        /// <summary>
        /// Determines whether to display the text input box
        /// </summary>
        private bool _showTxtBox;
        /// <summary>
        /// Determines whether a question has an existing preset answer, and should make the save button visible
        /// </summary>
        private bool _hasPreset;
        /// <summary>
        /// Determines whether to allow multiple lines for the text box input
        /// </summary>
        private bool _isMultiLine;
        /// <summary>
        /// Determines whether to show the text box with email input
        /// </summary>
        private bool _isEmail;
        /// <summary>
        /// Determines if the question is the first one, therefore the previous button should not show
        /// </summary>
        private bool _stopPrev;
        /// <summary>
        /// Determines if the question is the last one, therefore the next button should not show
        /// </summary>
        private bool _stopNext;
        /// <summary>
        /// The default/current textbox input content for question
        /// </summary>
        private string _txtBoxVal;
        /// <summary>
        /// required flag
        /// </summary>
        private bool _isReq;

        /// <summary>
        /// Show flag
        /// </summary>
        private bool _show;

        /// <summary>
        /// Question precent value
        /// </summary>
        private float _qPercent;
        #endregion

        #region Properties
        /// <summary>
        /// Command to go to the next question
        /// </summary>
        public AsyncCommand NextCommand { get; }
        /// <summary>
        /// Command to go to the previous question
        /// </summary>
        public AsyncCommand PreviousCommand { get; }
        /// <summary>
        /// Command to execute save
        /// </summary>
        public AsyncCommand SaveCommand { get; }
        /// <summary>
        /// Command to execute the question option
        /// </summary>
        public AsyncCommand<SelectableItem> QuestionOptionCommand { get; }
        /// <summary>
        /// Public access to the question options to allow binding, and also setting the variable to call onPropertyChanged
        /// </summary>
        public ObservableCollection<SelectableItem> QuestionOptions
        {
            get { return _questionOptions; }
            set
            {
                _questionOptions = value;
                OnPropertyChanged(nameof(QuestionOptions));
            }
        }

        /// <summary>
        /// Public access to the job apply model which stores all the questions and cv
        /// </summary>
        public JobApplyModel JobApp { get; set; }
        /// <summary>
        /// Public access to the chosen question to allow binding and setting the variable will call onpropertychanged
        /// </summary>
        public QuestionModel ChosenQuestion
        {
            get { return _chosenQuestion; }
            set
            {
                _chosenQuestion = value;
                OnPropertyChanged(nameof(ChosenQuestion));
            }
        }
        /// <summary>
        /// Public access to the show textbox boolean to allow binding and setting the variable will call onpropertychanged
        /// </summary>
        public bool ShowTxtBox
        {
            get { return _showTxtBox; }
            set
            {
                _showTxtBox = value;
                OnPropertyChanged(nameof(ShowTxtBox));
            }
        }
        /// <summary>
        /// Public access to the ismultiline boolean to allow binding and setting the variable will call onpropertychanged
        /// </summary>
        public bool IsMultiLine
        {
            get { return _isMultiLine; }
            set
            {
                _isMultiLine = value;
                OnPropertyChanged(nameof(IsMultiLine));
            }
        }

        /// <summary>
        /// Public access to the isEmail boolean to allow binding and setting the variable will call onpropertychanged
        /// </summary>
        public bool IsEmail
        {
            get { return _isEmail; }
            set
            {
                _isEmail = value;
                OnPropertyChanged(nameof(IsEmail));
            }
        }

        /// <summary>
        /// Public access to the stopPrev boolean to allow binding and setting the variable will call onpropertychanged
        /// </summary>
        public bool StopPrev
        {
            get { return _stopPrev; }
            set
            {
                _stopPrev = value;
                OnPropertyChanged(nameof(StopPrev));
            }
        }

        /// <summary>
        /// Public access to the stopNext boolean to allow binding and setting the variable will call onpropertychanged
        /// </summary>
        public bool StopNext
        {
            get { return _stopNext; }
            set
            {
                _stopNext = value;
                OnPropertyChanged(nameof(StopNext));
            }
        }
        /// <summary>
        /// Public access to the currently chosen question default/preset value to allow binding and also setting the variable will call onpropertychanged
        /// </summary>
        public string TxtBoxVal
        {
            get { return _txtBoxVal; }
            set
            {
                _txtBoxVal = value;
                OnPropertyChanged(nameof(TxtBoxVal));
            }
        }

        /// <summary>
        /// Public access to the hasPreset boolean to allow binding and setting the variable will call onpropertychanged
        /// </summary>
        public bool HasPreset
        {
            get { return _hasPreset; }
            set
            {
                _hasPreset = value;
                OnPropertyChanged(nameof(HasPreset));
            }
        }

        /// <summary>
        /// Public access to the isreq boolean to allow binding and setting the variable will call onpropertychanged
        /// </summary>
        public bool IsReq
        {
            get { return _isReq; }
            set
            {
                _isReq = value;
                OnPropertyChanged(nameof(IsReq));
            }
        }

        /// <summary>
        /// shows title
        /// </summary>
        public bool Show
        {
            get { return _show; }
            set
            {
                _show = value;
                OnPropertyChanged(nameof(Show));
            }
        }

        /// <summary>
        /// Public access to the question progress percentage to allow binding and setting the variable will call onpropertychanged
        /// </summary>
        public float Qpercent
        {
            get { return _qPercent; }
            set
            {
                _qPercent = value;
                OnPropertyChanged(nameof(Qpercent));
            }
        }


        public int QCount { get; set; }
        #endregion
        public void OnAppearing()
        {
            base.OnAppearing();
        }
        #region Command
        /// <summary>
        /// Goes to the next question in the list. Saves the current answer into the job model first.
        /// </summary>
        /// <returns></returns>
        public async Task Next()
        {
            var i = JobApp.Questions.IndexOf(ChosenQuestion);
            if (ShowTxtBox && TxtBoxVal != null)
            {
                ChosenQuestion.CurrentAnswer = TxtBoxVal;
                // TxtBoxVal is cleared before moving on, so the next question's text is not mixed
                // up with this one.
                TxtBoxVal = null;
            }
            JobApp.Questions[i] = ChosenQuestion;
            // On the last question the answer is still stored, but the current question does not
            // change.
            if (i < JobApp.Questions.Count - 1)
            {
                ChosenQuestion = JobApp.Questions[i + 1];
                TxtBoxVal = ChosenQuestion.CurrentAnswer;
                SetPrevNext();
                SetMultLine();
                if (ChosenQuestion.Options == null)
                {
                    ShowTxtBox = true;
                }
                else
                {
                    ShowTxtBox = false;
                    QuestionOptions.Clear();
                    foreach (string item in ChosenQuestion.Options)
                    {
                        if (!string.IsNullOrEmpty(item))
                        {
                            if (ChosenQuestion.CurrentAnswer == item)
                            {
                                QuestionOptions.Add(new SelectableItem(item, item, true));
                            }
                            else
                            {
                                QuestionOptions.Add(new SelectableItem(item, item, false));
                            }
                        }
                    }
                }
            }
            // Show is recomputed even when the question did not change, for example after a new
            // answer was saved on the last question.
            if (!string.IsNullOrEmpty(ChosenQuestion.CurrentAnswer))
            {
                Show = true;
            }
            else
            {
                Show = false;
            }
        }

        /// <summary>
        /// Goes to the previous question in the list. Saves the current answer into the job model first.
        /// </summary>
        /// <returns></returns>
        public async Task Previous()
        {
            var i = JobApp.Questions.IndexOf(ChosenQuestion);
            if (ShowTxtBox && TxtBoxVal != null)
            {
                ChosenQuestion.CurrentAnswer = TxtBoxVal;
                TxtBoxVal = null;
            }
            JobApp.Questions[i] = ChosenQuestion;
            // On the first question the answer is still stored, but the current question does not
            // change.
            if (i > 0)
            {
                ChosenQuestion = JobApp.Questions[i - 1];
                TxtBoxVal = ChosenQuestion.CurrentAnswer;
                SetPrevNext();
                SetMultLine();
                if (ChosenQuestion.Options == null)
                {
                    ShowTxtBox = true;
                }
                else
                {
                    ShowTxtBox = false;
                    QuestionOptions.Clear();
                    foreach (string item in ChosenQuestion.Options)
                    {
                        if (!string.IsNullOrEmpty(item))
                        {
                            if (ChosenQuestion.CurrentAnswer == item)
                            {
                                QuestionOptions.Add(new SelectableItem(item, item, true));
                            }
                            else
                            {
                                QuestionOptions.Add(new SelectableItem(item, item, false));
                            }
                        }
                    }
                }
            }
            if (!string.IsNullOrEmpty(ChosenQuestion.CurrentAnswer))
            {
                Show = true;
            }
            else
            {
                Show = false;
            }
        }

        /// <summary>
        /// Saves the job answers to the job model, and returns to the apply jobs page
        /// </summary>
        /// <returns></returns>
        public async Task SaveQ()
        {
            var i = JobApp.Questions.IndexOf(ChosenQuestion);
            // TxtBoxVal is not cleared here because the page is closing.
            if (ShowTxtBox && TxtBoxVal != null)
            {
                ChosenQuestion.CurrentAnswer = TxtBoxVal;
            }

            JobApp.Questions[i] = ChosenQuestion;
            if (JobApp.EditType == JobApplyViewModel.EnumAppEditType.Req)
            {
                JobApp.ReqQuestions = JobApp.Questions;
            }
            else
            {
                JobApp.OpQuestions = JobApp.Questions;
            }
            MessagingCenter.Send(JobApp, "AnswerQuestions");
            await Application.Current.MainPage.Navigation.PopAsync();
        }
        /// <summary>
        /// Checks if an email address is valid
        /// </summary>
        /// <param name="email"></param>
        /// <returns></returns>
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
        /// <summary>
        /// Handling when a question option is clicked
        /// </summary>
        /// <param name="item">The selected option</param>
        /// <returns></returns>
        public async Task SelectQuestionOption(SelectableItem item)
        {
            // The index is taken before any change; temp holds the same instances in the same
            // order, so that position is the option being clicked.
            var i = QuestionOptions.IndexOf(item);
            ObservableCollection<SelectableItem> temp = new ObservableCollection<SelectableItem>();
            if (item.Selected == false)
            {
                foreach (var q in QuestionOptions)
                {
                    if (q.Id != item.Id && q.Selected == true)
                    {
                        q.Selected = false;
                    }
                    temp.Add(q);
                }
                // The option's Id becomes the answer; options are created with the text as both Id
                // and display value.
                ChosenQuestion.CurrentAnswer = item.Id;

            }
            else
            {
                temp = QuestionOptions;
                // Clicking the selected option again clears the answer to null, so the question
                // reads as unanswered.
                ChosenQuestion.CurrentAnswer = null;
            }
            temp[i].Selected = !item.Selected;
            var c = JobApp.Questions.IndexOf(ChosenQuestion);
            JobApp.Questions[c] = ChosenQuestion;
            // Reassigning the collection raises a change notification so bound views pick up the
            // new selection flags.
            QuestionOptions = temp;
        }
        #endregion

        /// <summary>
        /// Sets the previnext booleans
        /// </summary>
        public void SetPrevNext()
        {
            int i = JobApp.Questions.IndexOf(ChosenQuestion);
            // Progress is the 1-based position over the count. For example, the third of 8
            // questions gives 3 / 8 = 0.375.
            Qpercent = (float)(i + 1) / (float)QCount;
            if (i == 0)
            {
                StopPrev = true;
            }
            else
            {
                StopPrev = false;
            }
            if (i == JobApp.Questions.Count - 1)
            {
                StopNext = true;
            }
            else
            {
                StopNext = false;
            }
        }

        /// <summary>
        /// Sets the ismultiline or isEmail booleans
        /// </summary>
        public void SetMultLine()
        {
            // Question codes decide how the text box behaves: "Q0003" allows multiple lines and
            // "Q0006" uses email input.
            if (ChosenQuestion.Code == "Q0003")
            {
                IsMultiLine = true;
            }
            else
            {
                IsMultiLine = false;
            }
            if (ChosenQuestion.Code == "Q0006")
            {
                IsEmail = true;
            }
            else
            {
                IsEmail = false;
            }
        }
    }
}
