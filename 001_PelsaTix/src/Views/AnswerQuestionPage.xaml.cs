using PelsaTix.Interfaces;
using PelsaTix.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelsaTix.Models;
using PelsaTix.ViewModels;

namespace PelsaTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AnswerQuestionPage : ContentPage
    {
        readonly AnswerQuestionViewModel _viewModel;

        public AnswerQuestionPage(JobApplyModel mod, string chosenQ, bool hasPreset)
        {
            InitializeComponent();
            BindableLayout.SetItemTemplate(Options, CreateQuestionOptionTemplate());
            BindingContext = _viewModel = new AnswerQuestionViewModel(mod, chosenQ, hasPreset);
        }

        /// <summary>
        /// The title is rebuilt after the view model's OnAppearing, so it reflects the Title that
        /// call may have set.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            _viewModel.OnAppearing();
            SetTitle();
        }

        public void SetTitle()
        {
            // The title view is cleared before a new one is built, because OnAppearing calls this
            // on every appearance and each call would otherwise just swap in another grid.
            Shell.SetTitleView(this, null);

            Grid grid = new Grid
            {
                ColumnDefinitions =
                    {
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Auto) },
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) }
                    }
            };
            
            // On iOS the grid gets a fixed 44-unit height and is centred vertically so it sits in
            // the middle of the navigation bar.
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                grid.HeightRequest = 44;
                grid.VerticalOptions = LayoutOptions.Center;
            }
           
            var title = new Label
            {
                Text = _viewModel.Title,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Style = (Style)Application.Current.Resources["HeaderTitle"]
            };

            // The label goes in the first star column, so the question title starts at the left
            // side of the bar.
            grid.Children.Add(title, 0, 0);

            Shell.SetTitleView(this, grid);
        }

        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Every visible answer box is unfocused first, so a tap on the background always
            // closes the keyboard before any box is refocused.
            if (CustomEntry.IsVisible)
            {
                CustomEntry.Unfocus();
            }

            if (CustomEntryEmail.IsVisible)
            {
                CustomEntryEmail.Unfocus();
            }

            if (Detail.IsVisible)
            {
                Detail.Unfocus();
            }

            
            // Focus is given back only when the answer box is shown and CustomEntry has no text.
            // The single-line or email box is chosen by whichever entry is visible, and the
            // multi-line case goes to Detail.
            if (_viewModel.ShowTxtBox && string.IsNullOrEmpty(CustomEntry.Text) && !_viewModel.IsMultiLine)
            {
                if (CustomEntry.IsVisible)
                {
                    CustomEntry.Focus();
                }
                else
                {
                    CustomEntryEmail.Focus();
                }


            }
            else if (_viewModel.ShowTxtBox && string.IsNullOrEmpty(CustomEntry.Text) && _viewModel.IsMultiLine)
            {
                Detail.Focus();

            }
        }
        /// <summary>
        /// On focus, the placeholder is blanked and the focused underline replaces the unfocused
        /// one. The same pattern repeats for the email and multi-line boxes.
        /// </summary>
        private void FocusEntry(object sender, FocusEventArgs e)
        {
            _viewModel.Show = true;
            CustomEntry.Placeholder = "";
            unfocusEntry.IsVisible = false;
            focusEntry.IsVisible = true;
        }

        void Entry_Unfocused(object sender, FocusEventArgs e)
        {
            // The unfocused look and the "Answer" placeholder come back only when the answer is
            // empty. A typed answer keeps the focused styling state in the view model.
            if (string.IsNullOrEmpty(_viewModel.ChosenQuestion.CurrentAnswer))
            {
                _viewModel.Show = false;
                CustomEntry.Placeholder = "Answer";
            }
            unfocusEntry.IsVisible = true;
            focusEntry.IsVisible = false;
        }

        private async void FocusTap(object sender, EventArgs e)
        {
            // Focus is requested 200 ms after the tap rather than at once, so the tap itself does
            // not pull focus back away from the box.
            await Task.Delay(200);
            CustomEntry.Focus();
        }

        void CustomEntryEmail_Focused(object sender, FocusEventArgs e)
        {
            _viewModel.Show = true;
            CustomEntryEmail.Placeholder = "";
            unfocusEmail.IsVisible = false;
            focusEmail.IsVisible = true;
        }

        void CustomEntryEmail_Unfocused(object sender, FocusEventArgs e)
        {
            if (string.IsNullOrEmpty(_viewModel.ChosenQuestion.CurrentAnswer))
            {
                _viewModel.Show = false;
                CustomEntryEmail.Placeholder = "Answer";
            }
            unfocusEmail.IsVisible = true;
            focusEmail.IsVisible = false;
        }

        private async void FocusTapEmail(object sender, EventArgs e)
        {
            await Task.Delay(200);
            CustomEntryEmail.Focus();
        }

        void Detail_Unfocused(object sender, FocusEventArgs e)
        {
            if (string.IsNullOrEmpty(_viewModel.ChosenQuestion.CurrentAnswer))
            {
                _viewModel.Show = false;
                Detail.Placeholder = "Answer";
            }
            unfocusMulti.IsVisible = true;
            focusMulti.IsVisible = false;
        }

        private async void FocusDetail_Tapped(object sender, EventArgs e)
        {
            await Task.Delay(200);
            Detail.Focus();
        }

        void Detail_Focused(object sender, FocusEventArgs e)
        {
            _viewModel.Show = true;
            Detail.Placeholder = "";
            unfocusMulti.IsVisible = false;
            focusMulti.IsVisible = true;
        }

        
    }
}
