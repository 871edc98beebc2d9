/*
 * Builds a search form in code: keyword, job title and location entries bound to Search paths on
 * the view model, plus country, option list and search buttons. Pressing done moves focus from
 * keywords to job title, then to location.
 */
using PelsaTix.Resources;
using PelsaTix.Resources.Custom;
using PelsaTix.ViewModels;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelsaTix.Views
{
    public partial class SearchPage : ContentPage
    {
        CustomEntryNoPad NewKeywords, NewJobTitle, NewLoc;
        /// <summary>
        /// Each field has a one-unit underline showing at start and a hidden focus underline.
        /// </summary>
        BoxView unfocusKwd, focusKwd, unfocusJobT, focusJobT, unfocusLoc, focusLoc;

        public SearchPage()
        {
            InitializeComponent();
            BindingContext = _viewModel = new SearchViewModel(new Models.SearchModel());
        }

        void InitializeComponent()
        {
            var titleLabel = new Label();
            var clearButton = new Button { Text = "Clear" };

            var kwdSection = new StackLayout();
            var kwdLabel = new Label { Text = "Keywords" };
            NewKeywords = new CustomEntryNoPad();
            unfocusKwd = new BoxView { HeightRequest = 1 };
            focusKwd = new BoxView { HeightRequest = 1, IsVisible = false };
            NewKeywords.Completed += OnKeywordsCompleted;
            kwdSection.Children.Add(kwdLabel);
            kwdSection.Children.Add(NewKeywords);
            kwdSection.Children.Add(unfocusKwd);
            kwdSection.Children.Add(focusKwd);

            var jobTitleSection = new StackLayout();
            var jobTitleLabel = new Label { Text = "Job title" };
            NewJobTitle = new CustomEntryNoPad();
            unfocusJobT = new BoxView { HeightRequest = 1 };
            focusJobT = new BoxView { HeightRequest = 1, IsVisible = false };
            NewJobTitle.Completed += OnJobTitleCompleted;
            jobTitleSection.Children.Add(jobTitleLabel);
            jobTitleSection.Children.Add(NewJobTitle);
            jobTitleSection.Children.Add(unfocusJobT);
            jobTitleSection.Children.Add(focusJobT);

            var locSection = new StackLayout();
            var locLabel = new Label { Text = "Location" };
            var locRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            NewLoc = new CustomEntryNoPad { HorizontalOptions = LayoutOptions.FillAndExpand };
            var locationButton = new Button { Text = "Locate" };
            unfocusLoc = new BoxView { HeightRequest = 1 };
            focusLoc = new BoxView { HeightRequest = 1, IsVisible = false };
            locRow.Children.Add(NewLoc);
            locRow.Children.Add(locationButton);
            locSection.Children.Add(locLabel);
            locSection.Children.Add(locRow);
            locSection.Children.Add(unfocusLoc);
            locSection.Children.Add(focusLoc);

            var countryButton = new Button();
            var searchOptions = new StackLayout();
            var btnSearch = new Button { Text = "Search" };

            #region Binding Properties
            this.SetBinding(TitleProperty, new Binding("Title"));
            titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
            clearButton.SetBinding(Button.CommandProperty, new Binding("ClearSearchCommand"));

            var kwdTap = new TapGestureRecognizer(); kwdTap.Tapped += FocusKeyword_Tapped; kwdLabel.GestureRecognizers.Add(kwdTap);
            NewKeywords.Focused += NewKeywords_Focused; NewKeywords.Unfocused += NewKeywords_Unfocused;
            NewKeywords.SetBinding(Entry.IsVisibleProperty, new Binding("ShowKwdTxtbox"));
            NewKeywords.SetBinding(Entry.TextProperty, new Binding("Search.Keywords"));

            var jobTitleTap = new TapGestureRecognizer(); jobTitleTap.Tapped += FocusJobTitle_Tapped; jobTitleLabel.GestureRecognizers.Add(jobTitleTap);
            NewJobTitle.Focused += NewJobTitle_Focused; NewJobTitle.Unfocused += NewJobTitle_Unfocused;
            NewJobTitle.SetBinding(Entry.IsVisibleProperty, new Binding("ShowJTitleTxtbox"));
            NewJobTitle.SetBinding(Entry.TextProperty, new Binding("Search.JobTitle"));

            var locTap = new TapGestureRecognizer(); locTap.Tapped += FocusLocation_Tapped; locLabel.GestureRecognizers.Add(locTap);
            NewLoc.Focused += NewLoc_Focused; NewLoc.Unfocused += NewLoc_Unfocused;
            NewLoc.SetBinding(Entry.IsVisibleProperty, new Binding("ShowLocTxtbox"));
            NewLoc.SetBinding(Entry.TextProperty, new Binding("Search.Location"));
            locationButton.SetBinding(Button.CommandProperty, new Binding("GetLocationCommand"));

            countryButton.SetBinding(Button.CommandProperty, new Binding("ChangeCountryCommand"));
            countryButton.SetBinding(Button.TextProperty, new Binding("CountryTxt"));
            searchOptions.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("SearchOptions"));
            BindableLayout.SetItemTemplate(searchOptions, new DataTemplate(new SearchOptionTemplate { parentValues = new object[] { this } }.LoadDataTemplate));
            btnSearch.SetBinding(Button.CommandProperty, new Binding("SearchCommand"));
            #endregion

            var root = new StackLayout();
            root.Children.Add(titleLabel);
            root.Children.Add(clearButton);
            root.Children.Add(kwdSection);
            root.Children.Add(jobTitleSection);
            root.Children.Add(locSection);
            root.Children.Add(countryButton);
            root.Children.Add(searchOptions);
            root.Children.Add(btnSearch);

            Content = new ScrollView { Content = root };
        }

        /// <summary>
        /// Moves the cursor to the job title on the keyboard's done key, so the user can keep
        /// typing without tapping the next field.
        /// </summary>
        void OnKeywordsCompleted(object sender, System.EventArgs e)
        {
            NewJobTitle.Focus();
        }

        void OnJobTitleCompleted(object sender, System.EventArgs e)
        {
            // Location is the last field chained here, so completing it does nothing further.
            NewLoc.Focus();
        }
    }
}
