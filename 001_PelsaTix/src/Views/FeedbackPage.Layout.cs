/*
 * Builds the contact form in code. It has an email entry and a multi-line details editor, each in
 * a framed grid with a placeholder, a caption and a pair of underlines, followed by a send button
 * and a success banner. View-model flags bound here decide what is visible, often inverted through
 * the InvertBool converter. Resources is assigned before the first GetStaticResource call, so
 * InvalidStyle resolves from this page.
 */
using PelsaTix.Resources.Custom;
using PelsaTix.Resources.TextResourcing;
using PelsaTix.ViewModels;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace PelsaTix.Views
{
    public partial class FeedbackPage : ContentPage
    {
        /// <summary>
        /// Kept as fields so the focus, unfocus and tap handlers can reach the inputs and swap the
        /// gray and colored underlines.
        /// </summary>
        private CustomEntryNoPad Email;
        private BoxView unfocusEmail;
        private BoxView focusEmail;
        private CustomEditor Detail;
        private BoxView unfocusDetail;
        private BoxView focusDetail;

        private void InitializeComponent()
        {
            Thickness invalidMargin;
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    invalidMargin = new Thickness(5, 0);
                    break;
                case Device.iOS:
                    invalidMargin = new Thickness(10);
                    break;
                default:
                    invalidMargin = new Thickness(5);
                    break;
            }

            var invalidStyle = new Style(typeof(CustomEntry));
            invalidStyle.Setters.Add(new Setter { Property = Entry.TextColorProperty, Value = Color.Red });
            invalidStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = invalidMargin });
            invalidStyle.Setters.Add(new Setter { Property = Entry.FontFamilyProperty, Value = "OpenSans" });
            Resources = new ResourceDictionary { { "InvalidStyle", invalidStyle } };

            this.SetAppThemeColor(BackgroundColorProperty,
                (Color)GetStaticResource("WindowBackgroundColor"),
                (Color)GetStaticResource("WindowBackgroundColorDark"));
            Title = "Contact Us";

            var invertBool = (IValueConverter)GetStaticResource("InvertBool");
            var inputBackground = Color.FromHex("#FEF5CD");
            var placeholderColor = Color.FromHex("#777777");

            var rootGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                },
                BackgroundColor = Color.White,
                RowSpacing = 0
            };

            var topLine = new BoxView
            {
                Style = (Style)GetStaticResource("BoxLine"),
                Margin = new Thickness(0)
            };
            Grid.SetRow(topLine, 0);
            rootGrid.Children.Add(topLine);

            var bodyStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };
            Grid.SetRow(bodyStack, 1);

            var scrollView = new ScrollView
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0)
            };

            var contentStack = new StackLayout { Spacing = 0 };

            var formStack = new StackLayout
            {
                Margin = new Thickness(10),
                Padding = new Thickness(0)
            };
            formStack.SetBinding(IsVisibleProperty, new Binding("Success", converter: invertBool));

            formStack.Children.Add(new Label
            {
                Text = "Send your query or report a problem",
                Style = (Style)GetStaticResource("reportIssueTitle"),
                Padding = new Thickness(0, 5)
            });

            // Email field
            var emailFrame = new PancakeView
            {
                BackgroundColor = inputBackground,
                Style = (Style)GetStaticResource("NewInputFrame"),
                Padding = new Thickness(0),
                Margin = new Thickness(0, 0, 0, 5),
                HeightRequest = 55
            };
            emailFrame.SetBinding(IsVisibleProperty, new Binding("LoggedIn", converter: invertBool));

            var emailGrid = new Grid
            {
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            var emailTap = new TapGestureRecognizer();
            emailTap.Tapped += FocusEmail_Tapped;
            emailGrid.GestureRecognizers.Add(emailTap);

            var emailPlaceholder = new StackLayout();
            Grid.SetRow(emailPlaceholder, 0);
            Grid.SetRowSpan(emailPlaceholder, 3);
            emailPlaceholder.SetBinding(IsVisibleProperty, new Binding("ShowEmail", converter: invertBool));

            var emailPlaceholderLabel = CreatePlaceholderLabel("Email Address*", placeholderColor, TextAlignment.Center, LayoutOptions.CenterAndExpand);
            emailPlaceholderLabel.SetBinding(IsVisibleProperty, "EmailValid");
            emailPlaceholder.Children.Add(emailPlaceholderLabel);

            var emailInvalidPlaceholderLabel = CreatePlaceholderLabel("Email Address*", Color.Red, TextAlignment.Center, LayoutOptions.CenterAndExpand);
            emailInvalidPlaceholderLabel.SetBinding(IsVisibleProperty, new Binding("EmailValid", converter: invertBool));
            emailPlaceholder.Children.Add(emailInvalidPlaceholderLabel);
            emailGrid.Children.Add(emailPlaceholder);

            var emailCaption = CreateCaption("Email Address");
            emailCaption.SetBinding(IsVisibleProperty, "ShowEmail");
            emailGrid.Children.Add(emailCaption);

            Email = new CustomEntryNoPad
            {
                BackgroundColor = inputBackground,
                Margin = new Thickness(5, 0, 5, 2),
                FontSize = 18,
                Style = (Style)GetStaticResource("NewInput"),
                Keyboard = Keyboard.Email
            };
            Email.TextChanged += Email_TextChanged;
            Grid.SetRow(Email, 1);
            Grid.SetRowSpan(Email, 2);
            Grid.SetColumn(Email, 0);
            Email.SetBinding(IsVisibleProperty, "ShowEmail");
            Email.SetBinding(Entry.TextProperty, "Email");
            Email.Focused += Email_Focused;
            Email.Unfocused += Email_Unfocused;

            var emailValidation = new EmailValidationBehavior
            {
                ValidStyle = (Style)GetStaticResource("Input"),
                InvalidStyle = (Style)GetStaticResource("InvalidStyle")
            };
            emailValidation.SetBinding(EmailValidationBehavior.IsValidProperty, "EmailValid");
            Email.Behaviors.Add(emailValidation);
            emailGrid.Children.Add(Email);

            unfocusEmail = CreateUnderline(Color.Gray, true);
            emailGrid.Children.Add(unfocusEmail);

            focusEmail = CreateUnderline((Color)GetStaticResource("LanvoToBlue"), false);
            emailGrid.Children.Add(focusEmail);

            emailFrame.Content = emailGrid;
            formStack.Children.Add(emailFrame);

            var emailErrorStack = new StackLayout { Margin = new Thickness(0, 5) };
            emailErrorStack.SetBinding(IsVisibleProperty, new Binding("LoggedIn", converter: invertBool));

            var emailErrorLabel = CreateErrorLabel(PelsaTix.Resources.TextResourcing.Help.invalidEmail);
            emailErrorLabel.SetBinding(IsVisibleProperty, new Binding("EmailValid", converter: invertBool));
            emailErrorStack.Children.Add(emailErrorLabel);
            formStack.Children.Add(emailErrorStack);

            // Detail field
            var detailFrame = new PancakeView
            {
                BackgroundColor = inputBackground,
                Style = (Style)GetStaticResource("NewMultiLineFrame"),
                Padding = new Thickness(0),
                Margin = new Thickness(0, 0, 0, 5),
                HeightRequest = 260
            };

            var detailGrid = new Grid
            {
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            var detailTap = new TapGestureRecognizer();
            detailTap.Tapped += FocusDetail_Tapped;
            detailGrid.GestureRecognizers.Add(detailTap);

            var detailPlaceholder = new StackLayout();
            Grid.SetRow(detailPlaceholder, 0);
            Grid.SetRowSpan(detailPlaceholder, 3);
            detailPlaceholder.SetBinding(IsVisibleProperty, new Binding("ShowDetail", converter: invertBool));

            var detailPlaceholderLabel = CreatePlaceholderLabel("Details*", placeholderColor, TextAlignment.Start, LayoutOptions.Start);
            detailPlaceholderLabel.SetBinding(IsVisibleProperty, "ValidMsg");
            detailPlaceholder.Children.Add(detailPlaceholderLabel);

            var detailInvalidPlaceholderLabel = CreatePlaceholderLabel("Details*", Color.Red, TextAlignment.Start, LayoutOptions.Start);
            detailInvalidPlaceholderLabel.SetBinding(IsVisibleProperty, new Binding("ValidMsg", converter: invertBool));
            detailPlaceholder.Children.Add(detailInvalidPlaceholderLabel);
            detailGrid.Children.Add(detailPlaceholder);

            var detailCaption = CreateCaption("Details");
            detailCaption.SetBinding(IsVisibleProperty, "ShowDetail");
            detailGrid.Children.Add(detailCaption);

            Detail = new CustomEditor
            {
                Style = (Style)GetStaticResource("NewMultiLineInput"),
                AutoSize = EditorAutoSizeOption.Disabled,
                HeightRequest = 220,
                Margin = new Thickness(0),
                MaxLength = 600
            };
            Grid.SetRow(Detail, 1);
            Grid.SetRowSpan(Detail, 2);
            Detail.SetBinding(IsVisibleProperty, "ShowDetail");
            Detail.Focused += Detail_Focused;
            Detail.Unfocused += Detail_Unfocused;
            Detail.SetBinding(Editor.TextProperty, "Msg");

            var detailValidation = new TextValidationBehavior { MinimumLength = 1 };
            detailValidation.SetBinding(TextValidationBehavior.IsValidProperty, "ValidMsg");
            Detail.Behaviors.Add(detailValidation);
            detailGrid.Children.Add(Detail);

            unfocusDetail = CreateUnderline(Color.Gray, true);
            detailGrid.Children.Add(unfocusDetail);

            focusDetail = CreateUnderline((Color)GetStaticResource("LanvoToBlue"), false);
            detailGrid.Children.Add(focusDetail);

            detailFrame.Content = detailGrid;
            formStack.Children.Add(detailFrame);

            var detailErrorStack = new StackLayout();
            var detailErrorLabel = CreateErrorLabel(PelsaTix.Resources.TextResourcing.Help.emptyMsg);
            detailErrorLabel.SetBinding(IsVisibleProperty, new Binding("ValidMsg", converter: invertBool));
            detailErrorStack.Children.Add(detailErrorLabel);
            formStack.Children.Add(detailErrorStack);

            var sendButton = new Button
            {
                Text = "Send",
                Style = (Style)GetStaticResource("Button")
            };
            sendButton.SetBinding(Button.CommandProperty, "SendFeedbackCommand");
            formStack.Children.Add(sendButton);

            contentStack.Children.Add(formStack);

            // Success banner
            var successGrid = new Grid
            {
                Padding = new Thickness(10),
                BackgroundColor = Color.Green
            };
            successGrid.SetBinding(IsVisibleProperty, "Success");
            successGrid.Children.Add(new Label
            {
                Text = PelsaTix.Resources.TextResourcing.Help.successFeedback,
                FontSize = 17,
                FontFamily = "OpenSansSemiBold",
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.Center
            });
            contentStack.Children.Add(successGrid);

            scrollView.Content = contentStack;
            bodyStack.Children.Add(scrollView);
            rootGrid.Children.Add(bodyStack);

            var bottomLine = new BoxView
            {
                HeightRequest = 2,
                BackgroundColor = Color.FromHex("#5F6163"),
                Opacity = 0.7
            };
            Grid.SetRow(bottomLine, 2);
            rootGrid.Children.Add(bottomLine);

            Content = rootGrid;
        }

        /// <summary>
        /// Checks the page dictionary first, then falls back to Application.Current.Resources for
        /// every other key.
        /// </summary>
        private object GetStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        private Label CreatePlaceholderLabel(string text, Color textColor, TextAlignment alignment, LayoutOptions verticalOptions)
        {
            return new Label
            {
                Margin = new Thickness(5, 0, 0, 0),
                Text = text,
                TextColor = textColor,
                VerticalTextAlignment = alignment,
                VerticalOptions = verticalOptions,
                FontSize = 18,
                Style = (Style)GetStaticResource("FontLabel")
            };
        }

        /// <summary>
        /// Placed in grid row 0, above the input that starts in row 1.
        /// </summary>
        private StackLayout CreateCaption(string text)
        {
            var caption = new StackLayout
            {
                HeightRequest = 15,
                Margin = new Thickness(0),
                Padding = new Thickness(0)
            };
            Grid.SetRow(caption, 0);
            caption.Children.Add(new Label
            {
                Margin = new Thickness(5, 3, 0, 0),
                Text = text,
                Style = (Style)GetStaticResource("Link"),
                FontSize = 13,
                Padding = new Thickness(0)
            });
            return caption;
        }

        /// <summary>
        /// Row 2 puts the line under the input, which spans rows 1 and 2. Callers pass true for the
        /// gray line and false for the colored one.
        /// </summary>
        private static BoxView CreateUnderline(Color color, bool isVisible)
        {
            var underline = new BoxView
            {
                HeightRequest = 2,
                BackgroundColor = color,
                Margin = new Thickness(0),
                VerticalOptions = LayoutOptions.End,
                IsVisible = isVisible
            };
            Grid.SetRow(underline, 2);
            return underline;
        }

        private static Label CreateErrorLabel(string text)
        {
            return new Label
            {
                Text = text,
                FontFamily = "OpenSansBold",
                TextColor = Color.Red,
                Padding = new Thickness(5)
            };
        }
    }
}
