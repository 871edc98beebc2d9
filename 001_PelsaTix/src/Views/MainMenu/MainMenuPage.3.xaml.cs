/*
 * Builds the main menu in code: each row gets a tap recognizer whose Command binds by name to a
 * MainMenuViewModel command, and LoggedIn switches between the Sign In and Sign Out rows.
 */
using System;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelsaTix.ViewModels;

namespace PelsaTix.Views.MainMenu
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainMenuPage : ContentPage
    {
        private void InitializeComponent()
        {
            // Settings
            var settingsLabel = new Label { Text = "Settings" };
            AddTapCommand(settingsLabel, nameof(MainMenuViewModel.SettingsCommand));

            // Country
            var countryValue = new Label();
            countryValue.SetBinding(Label.TextProperty, nameof(MainMenuViewModel.CountryTxt));
            var countryRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { new Label { Text = "Country" }, countryValue }
            };
            AddTapCommand(countryRow, nameof(MainMenuViewModel.CountryCommand));

            // Report an issue
            var issueLabel = new Label { Text = "Report an Issue" };
            AddTapCommand(issueLabel, nameof(MainMenuViewModel.IssueCommand));

            // FAQ
            var faqLabel = new Label { Text = "FAQ" };
            AddTapCommand(faqLabel, nameof(MainMenuViewModel.FAQCommand));

            // Privacy Policy
            var privacyLabel = new Label { Text = "Privacy Policy" };
            AddTapCommand(privacyLabel, nameof(MainMenuViewModel.PrivacyPolicyCommand));

            // Terms and Conditions
            var termsLabel = new Label { Text = "Terms & Conditions" };
            AddTapCommand(termsLabel, nameof(MainMenuViewModel.TermsConditionsCommand));

            // Sign In, hidden when logged in
            var signInLabel = new Label { Text = "Sign In" };
            var signInTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding(nameof(MainMenuViewModel.LoggedIn)),
                Value = true
            };
            signInTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            signInLabel.Triggers.Add(signInTrigger);
            AddTapCommand(signInLabel, nameof(MainMenuViewModel.SignInCommand));

            // Sign Out, shown when logged in
            var emailLabel = new Label();
            emailLabel.SetBinding(Label.TextProperty, nameof(MainMenuViewModel.EmailTxt));
            var signOutRow = new StackLayout
            {
                Children = { new Label { Text = "Sign Out" }, emailLabel }
            };
            signOutRow.SetBinding(VisualElement.IsVisibleProperty, nameof(MainMenuViewModel.LoggedIn));
            AddTapCommand(signOutRow, nameof(MainMenuViewModel.SignOutCommand));

            // Version
            var versionLabel = new Label();
            versionLabel.SetBinding(Label.TextProperty, nameof(MainMenuViewModel.VersionTxt));

            Content = new ScrollView
            {
                Content = new StackLayout
                {
                    Padding = new Thickness(20),
                    Spacing = 20,
                    Children =
                    {
                        settingsLabel,
                        countryRow,
                        issueLabel,
                        faqLabel,
                        privacyLabel,
                        termsLabel,
                        signInLabel,
                        signOutRow,
                        versionLabel
                    }
                }
            };
        }

        private static void AddTapCommand(View view, string commandPath)
        {
            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            view.GestureRecognizers.Add(tap);
        }
    }
}
