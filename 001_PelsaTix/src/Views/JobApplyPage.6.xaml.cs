using PelsaTix.CustomControls;
using PelsaTix.Helpers;
using PelsaTix.Models;
using PelsaTix.ViewModels.Jobs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelsaTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JobApplyPage : ContentPage
    {
        //Avoid double entry / exit
        int _JobApplyAttempts = 0;
        //For fluid keyboard movement
        LayoutEventArgs _Layouts = null;

        /// <summary>
        /// The installation flag is set before the background update finishes and the result is not
        /// observed, so a failed update is not retried from here.
        /// </summary>
        public JobApplyPage(bool directApply = false)
        {
            //installation will not always be already set
            if (Settings.IsInstallationSet == false && string.IsNullOrWhiteSpace(Settings.InstallationId) == false)
            {
                //Not set before deployment but should be
                Settings.IsInstallationSet = true;
                //Ignore result
                Task.Run(() => new Services.InstallationManager().UpdateInstallationAsync(Settings.InstallationId));
            }
            InitializeComponent();
        }

        public JobApplyPage(JobModel job, bool directApply) : this(directApply)
        {
            BindingContext = new JobApplyViewModel(job);
        }

        //Call VM when page sizes change - trigger new layout calculations for on-screen render
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // RecalculateOnSizeChanged only runs when the view model is a JobApplyViewModel, so
            // the parameterless constructor never triggers it.
            if ((BindingContext as JobApplyViewModel) != null)
                (BindingContext as JobApplyViewModel).RecalculateOnSizeChanged();
        }

        protected override bool OnBackButtonPressed()
        {
            //Ensure alert shows - just once
            if (_JobApplyAttempts > 0)
                return base.OnBackButtonPressed();

            //CHECK FOR EDITED MANUAL ANSWER - If there is no current answer and manual text entered
            if ((BindingContext as JobApplyViewModel) != null)
            foreach(var question in new List<QuestionModel>() { 
                (BindingContext as JobApplyViewModel).SelectedAnyQuestion, 
                (BindingContext as JobApplyViewModel).SelectedBooleanQuestion, 
                (BindingContext as JobApplyViewModel).SelectedRatingQuestion})
            {
                // Questions with no text are skipped, so a blank placeholder never raises the
                // prompt.
                if (question == null || string.IsNullOrWhiteSpace(question.Text))
                    continue;

                // A question counts as unfinished when it has no committed answer but its first
                // non-fixed answer holds typed text; only the first such answer is checked.
                if (string.IsNullOrWhiteSpace(question.CurrentAnswer) && string.IsNullOrWhiteSpace((from q in question.Answers where q.IsFixed == false select q.Text).FirstOrDefault()) == false)
                {
                    //Re-show alert to confirm
                    (BindingContext as JobApplyViewModel).StopBackNotificationProcessing = true;
                    // One unfinished question is enough to raise the prompt, so the remaining
                    // questions are not inspected.
                    break;
                }
            }

            //Stop double window
            _JobApplyAttempts++;

            //App popup back intercept?
            if ((BindingContext as JobApplyViewModel) != null && (BindingContext as JobApplyViewModel).StopBackNotificationProcessing)
            {   //Yes so show application exit option
                (BindingContext as JobApplyViewModel).StopBackNotificationProcessing = false;

                //Back
                var options = new List<string> { "Cancel Application", "Continue with Application" };

                //------------------------Alert critical response
                //This will wait for user response before continueing
                //(Xamarin limitation to prevent messaging locking on iOS)
                Device.BeginInvokeOnMainThread(async () =>
                {
                //Wait on action
                var response = await DisplayActionSheet("Confirm Cancel", options[0],
                        null, options.Where((arg, index) => index != 0).ToArray());

                //Clear old
                await Task.Delay(100);

                    // The action sheet runs asynchronously, so this method has already returned
                    // true; the page is popped directly here, and the counter left above 0 lets
                    // the next back press go straight to base.
                    if (response == options[0])
                    {   //Back again
                        await Navigation.PopAsync();
                        return;
                    }

                //Still here
                _JobApplyAttempts--;
                });

                //Answer
                return true;
            }

            // Reached when nothing is unfinished, so the page closes with no prompt.
            return base.OnBackButtonPressed();
        }


        #region For Clearing
        //MANUAL QUESTIONS - CLEAR BUTTONS ADJUST BINDING + BUTTON INTERIM TEXT VALUE
        void AnyQuestionManual_PropertyClearButtonPressed(object sender, EventArgs e)
        {
            // An empty question text means the current question is the manual placeholder, so it
            // is replaced with a fresh free-text question using id "-1"; otherwise only the typed
            // text is cleared and the question object is kept.
            if (string.IsNullOrWhiteSpace((this.BindingContext as JobApplyViewModel).SelectedAnyQuestion.Text))
            {
                (this.BindingContext as JobApplyViewModel).SelectedAnyQuestion = new QuestionModel(new ResultQuestionModel() { AllowFreeText = true, ResultQuestionId = "-1" });
            }
            else
                (this.BindingContext as JobApplyViewModel).SelectedAnyQuestion.Text = string.Empty;


            //Change back button text
            this.btnAnyQuestionManual.Text = "Manual Entry";
        }


        void RatingQuestionManual_PropertyClearButtonPressed(object sender, EventArgs e)
        {
            // Same rule as the Any question: an empty text swaps in a new "-1" free-text question,
            // otherwise only the text is emptied.
            if (string.IsNullOrWhiteSpace((this.BindingContext as JobApplyViewModel).SelectedRatingQuestion.Text))
            {
                (this.BindingContext as JobApplyViewModel).SelectedRatingQuestion = new QuestionModel(new ResultQuestionModel() { AllowFreeText = true, ResultQuestionId = "-1" });
            }
            else
                (this.BindingContext as JobApplyViewModel).SelectedRatingQuestion.Text = string.Empty;


            //Change back button text
            this.btnRatingQuestionManual.Text = "Manual Entry";
        }
        #endregion


        #region For focused auto-scrolling on keyboard window change
        void ScrollView_LayoutChanged(System.Object sender, System.EventArgs args)
        {
            var focused = (from field in new List<View> { AnyQuestionManual, RatingQuestionManual, YearsAnswer }
                           where field.IsVisible == true && field.IsFocused == true
                           select field).FirstOrDefault();

            // _Layouts is never assigned in this class, so this returns on every call unless it is
            // set elsewhere.
            if (focused == null || _Layouts == null)
                return;

            //Auto scroll to match keyboard window
            //https://docs.microsoft.com/en-us/xamarin/xamarin-forms/app-fundamentals/keyboard-handling#SettingLayoutOptions

            Device.BeginInvokeOnMainThread(async () =>
            {   //Wait for move to get bounds
                // Centring without animation keeps the focused field in the space left above the
                // keyboard.
                await this.ScrollView.ScrollToAsync(focused, ScrollToPosition.Center, false);
            });
        }

        void View_Focused(object sender, FocusEventArgs args)
        {   //UI thread not set to match values in layout changed
            Device.BeginInvokeOnMainThread(async () =>
            {   //Wait for move to get bounds
                // The delay lets the keyboard resize the page before the field is scrolled to.
                await Task.Delay(250);

                if (args.VisualElement != null && ScrollView != null)
                    ScrollView_LayoutChanged(ScrollView, _Layouts);
            });
        }
        #endregion


        //ISSUE424 - Fix validation behaviour when user has changed key value text field answers
        bool _PreventQuestionNotifications = false;
        /// <summary>
        /// Skipped while a text-change validation is running, so the same entry is not validated
        /// twice.
        /// </summary>
        void Entry_Unfocused(object sender, FocusEventArgs e)
        {   //Validate after interim answer changed
            if ((this.BindingContext as JobApplyViewModel) != null && _PreventQuestionNotifications == false)
                (this.BindingContext as JobApplyViewModel).ValidateUserResponse(sender as Entry);
        }

        //ISSUE424 - Fix validation behaviour when user has changed key value text field answers
        void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {   //Validate after interim answer changed
            if ((this.BindingContext as JobApplyViewModel) != null)
            {
                // The flag is held for the duration of the synchronous call so any unfocus raised
                // from within validation is ignored; an exception would leave it true.
                _PreventQuestionNotifications = true;
                (this.BindingContext as JobApplyViewModel).ValidateUserResponse(sender as Entry);
                _PreventQuestionNotifications = false;
            }
        }
    }
}
