/*
 * Runs a feedback form whose state lives in a FeedbackViewModel created for the page and used as
 * its binding context. Text edits refresh whether the send command can run, and focus changes swap
 * the focused and unfocused overlays on the email and detail fields. When the view model reports
 * Success as true, settings are saved under the profile's JobSeekerId and a popup is shown whose
 * button returns to the previous page.
 */
using System;
using PelsaTix.Resources;
using PelsaTix.ViewModels;
using MvvmHelpers;
using Newtonsoft.Json.Linq;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelsaTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FeedbackPage : ContentPage
    {
        public FeedbackPage()
        {
            InitializeComponent();
            // The field initializer below runs before this body, so the view model already exists
            // when it is bound and subscribed.
            BindingContext = feedbackViewModel;
            feedbackViewModel.PropertyChanged += FeedbackViewModel_PropertyChanged;
        }

        FeedbackViewModel feedbackViewModel = new FeedbackViewModel();
        private void FeedbackViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(feedbackViewModel.Success))
            {
                // The popup and navigation work is queued onto the main thread, whichever thread
                // raised the change.
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    // Only a change to true acts; a Success change to false does nothing.
                    if (feedbackViewModel.Success)
                    {
                        AppSettingsManager.SaveAppSettings(AccountService.Profile.JobSeekerId.ToString());

                        this.popup = new NotificationPopup()
                        {
                            Title = "Your Email Sent",
                            Message = "Our agents will response as soon as possible soon",
                            Buttons = new PopupButton[] {
                                    new PopupButton()
                                    {
                                        Tick = true,
                                        Text = "OK, Take me back",
                                        Action = async () =>
                                        {
                                            await Navigation.PopAsync();
                                            // The popup reference is cleared only after the page
                                            // has been popped.
                                            popup = null;
                                        }
                                    }
                                }
                        };

                        popup.Show();
                    }
                });
            }
        }


        #region Event Area
        private void Entry_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Each text edit makes the command re-check CanExecute, so the send button follows the
            // current input.
            feedbackViewModel.SendFeedbackCommand.RaiseCanExecuteChanged();
        }

        private void Detail_OnUnfocused(object sender, EventArgs e)
        {
            Detail.Unfocus();
            // Blur hides the detail view, dims the unfocused overlay to 0.4 with a grey
            // background, and hides the focused overlay.
            feedbackViewModel.ShowDetail = false;
            unfocusDetail.Opacity = 0.4;
            unfocusDetail.BackgroundColor = Color.FromHex("#D5D5DB");
            focusDetail.Opacity = 0;
        }

        private void Detail_OnFocused(object sender, FocusEventArgs e)
        {
            unfocusDetail.Opacity = 0;
            focusDetail.Opacity = 0.4;
            feedbackViewModel.ValidMsg = false;
            // Email is unfocused before Detail takes focus, so only one field shows the focused
            // overlay.
            Email.Unfocus();
            Detail.Focus();
        }

        private void Email_OnUnfocused(object sender, EventArgs e)
        {
            Email.Unfocus();
            unfocusEmail.Opacity = 0.4;
            unfocusEmail.BackgroundColor = Color.FromHex("#D5D5DB");
            focusEmail.Opacity = 0;
            // Empty or whitespace-only email leaves EmailValid and ValidMsg as they were.
            if (!string.IsNullOrWhiteSpace(feedbackViewModel.Email))
            {
                // EmailValid is set true when the check fails and false when it passes; both
                // branches clear ValidMsg.
                if (!CheckEmailValidity(feedbackViewModel.Email))
                {
                    feedbackViewModel.EmailValid = true;
                    feedbackViewModel.ValidMsg = false;
                }
                else
                {
                    feedbackViewModel.EmailValid = false;
                    feedbackViewModel.ValidMsg = false;
                }
            }      
        }

        private void Email_OnFocused(object sender, FocusEventArgs e)
        {
            unfocusEmail.Opacity = 0;
            focusEmail.Opacity = 0.4;
            feedbackViewModel.EmailValid = false;
            Detail.Unfocus();
            Email.Focus();
        }

        private void Msg_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            feedbackViewModel.SendFeedbackCommand.RaiseCanExecuteChanged();
        }

        public bool CheckEmailValidity(string email)
        {
            if (string.Equals(email, null) || string.Equals(email, string.Empty))
            {
                return false;
            }

            var trimmedEmail = email.Trim();
            if (trimmedEmail.EndsWith("."))
            {
                return false;
            }

            try
            {
                var addr = new System.Net.Mail.MailAddress(email);
                return addr.Address == trimmedEmail;
            }
            catch
            {
                // Any exception thrown while parsing the address counts as invalid.
                return false;
            }
        }
        #endregion
    }
}
