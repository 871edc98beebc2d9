/*
 * Builds the saved-searches page in code; the bound ShowNormal flag, used directly or through
 * InvertBool, switches the tab styles, underlines and the two lists between saved searches and
 * alerts.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelsaTix.ViewModels;
using PelsaTix.Resources;
using PelsaTix.Models;
using Newtonsoft.Json;
using PelsaTix.Resources.Custom;
using PelsaTix.Resources.TextResourcing;
using FFImageLoading.Svg.Forms;
using Xamarin.Forms.PancakeView;

namespace PelsaTix.Views
{
    public partial class SavedSearchesCustomTab : ContentPage
    {
        private static object LookupResource(string key)
        {
            return Application.Current.Resources[key];
        }

        private static ImageSource SvgResource(string path)
        {
            return (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString(path);
        }

        private void InitializeComponent()
        {
            this.SetAppThemeColor(BackgroundColorProperty,
                (Color)LookupResource("WindowBackgroundColor"),
                (Color)LookupResource("WindowBackgroundColorDark"));

            var pageGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                },
                BackgroundColor = Color.FromRgb(239, 241, 241),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var contentGrid = new Grid
            {
                RowSpacing = 0,
                Margin = new Thickness(0),
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                },
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(contentGrid, 0);

            // Tab header
            var headerGrid = new Grid
            {
                BackgroundColor = Color.White,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                },
                ColumnSpacing = 0,
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                Margin = new Thickness(0),
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(headerGrid, 0);

            var topLine = new BoxView
            {
                Style = (Style)LookupResource("BoxLine"),
                Margin = new Thickness(0)
            };
            Grid.SetRow(topLine, 0);
            Grid.SetColumnSpan(topLine, 3);
            headerGrid.Children.Add(topLine);

            // "Saved searches" tab
            var savedTab = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                },
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, 0)
            };
            Grid.SetColumn(savedTab, 0);
            Grid.SetRow(savedTab, 1);
            var savedTabTap = new TapGestureRecognizer();
            savedTabTap.SetBinding(TapGestureRecognizer.CommandProperty, "TabCommand");
            savedTab.GestureRecognizers.Add(savedTabTap);

            var savedTabSelectedLabel = new Label
            {
                Margin = new Thickness(0, 5, 0, 0),
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Text = PelsaTix.Resources.TextResourcing.SavedSearches.savedSearches,
                Style = (Style)LookupResource("TabSelected"),
                HorizontalOptions = LayoutOptions.Center
            };
            savedTabSelectedLabel.SetBinding(IsVisibleProperty, "ShowNormal");
            Grid.SetRow(savedTabSelectedLabel, 0);
            savedTab.Children.Add(savedTabSelectedLabel);

            var savedTabUnselectedLabel = new Label
            {
                Margin = new Thickness(0, 5, 0, 0),
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Text = PelsaTix.Resources.TextResourcing.SavedSearches.savedSearches,
                Style = (Style)LookupResource("TabUnselected"),
                HorizontalOptions = LayoutOptions.Center
            };
            savedTabUnselectedLabel.SetBinding(IsVisibleProperty, new Binding("ShowNormal", converter: (IValueConverter)LookupResource("InvertBool")));
            Grid.SetRow(savedTabUnselectedLabel, 0);
            savedTab.Children.Add(savedTabUnselectedLabel);

            var savedTabUnderline = new BoxView
            {
                HeightRequest = 4,
                BackgroundColor = (Color)LookupResource("LanvoToBlue"),
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(savedTabUnderline, 1);
            savedTabUnderline.SetBinding(IsVisibleProperty, "ShowNormal");
            savedTab.Children.Add(savedTabUnderline);

            headerGrid.Children.Add(savedTab);

            // "With notifications" tab
            var notifTab = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                },
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, 0)
            };
            Grid.SetColumn(notifTab, 1);
            Grid.SetRow(notifTab, 1);
            var notifTabTap = new TapGestureRecognizer();
            notifTabTap.SetBinding(TapGestureRecognizer.CommandProperty, "TabNotifCommand");
            notifTab.GestureRecognizers.Add(notifTabTap);

            var notifTabSelectedLabel = new Label
            {
                Margin = new Thickness(0, 5, 0, 0),
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Text = PelsaTix.Resources.TextResourcing.SavedSearches.withNotifs
            };
            Grid.SetRow(notifTabSelectedLabel, 0);
            notifTabSelectedLabel.SetBinding(IsVisibleProperty, new Binding("ShowNormal", converter: (IValueConverter)LookupResource("InvertBool")));
            notifTabSelectedLabel.Style = (Style)LookupResource("TabSelected");
            notifTabSelectedLabel.HorizontalOptions = LayoutOptions.Center;
            notifTab.Children.Add(notifTabSelectedLabel);

            var notifTabUnselectedLabel = new Label
            {
                Margin = new Thickness(0, 5, 0, 0),
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Text = PelsaTix.Resources.TextResourcing.SavedSearches.withNotifs
            };
            Grid.SetRow(notifTabUnselectedLabel, 0);
            notifTabUnselectedLabel.SetBinding(IsVisibleProperty, "ShowNormal");
            notifTabUnselectedLabel.Style = (Style)LookupResource("TabUnselected");
            notifTabUnselectedLabel.HorizontalOptions = LayoutOptions.Center;
            notifTab.Children.Add(notifTabUnselectedLabel);

            var notifTabUnderline = new BoxView
            {
                HeightRequest = 4
            };
            Grid.SetRow(notifTabUnderline, 1);
            notifTabUnderline.SetBinding(IsVisibleProperty, new Binding("ShowNormal", converter: (IValueConverter)LookupResource("InvertBool")));
            notifTabUnderline.BackgroundColor = (Color)LookupResource("LanvoToBlue");
            notifTabUnderline.VerticalOptions = LayoutOptions.End;
            notifTab.Children.Add(notifTabUnderline);

            headerGrid.Children.Add(notifTab);

            // Sort button
            var sortButton = new PancakeView
            {
                BackgroundColor = Color.White,
                CornerRadius = new CornerRadius(15),
                Border = new Border { Color = Color.FromRgb(206, 219, 226), Thickness = 2 },
                Margin = new Thickness(5, 5, 10, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(sortButton, 1);
            Grid.SetColumn(sortButton, 2);
            var sortTap = new TapGestureRecognizer();
            sortTap.SetBinding(TapGestureRecognizer.CommandProperty, "OpenSortCommand");
            sortButton.GestureRecognizers.Add(sortTap);

            var sortStack = new StackLayout
            {
                Margin = new Thickness(5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                HeightRequest = 30,
                Spacing = 0
            };

            var dateSortStack = new StackLayout
            {
                Margin = new Thickness(0),
                Spacing = 0,
                Padding = new Thickness(5, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            dateSortStack.SetBinding(IsVisibleProperty, new Binding("Type", converter: (IValueConverter)LookupResource("TypeIsVisibleConverter"), converterParameter: "Date"));

            var dateAscendingIcon = new SvgCachedImage
            {
                Source = SvgResource("resource://PelsaTix.Resources.SVGs.New.Icon_Date_Ascending.svg"),
                WidthRequest = 30,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            dateAscendingIcon.SetBinding(IsVisibleProperty, new Binding("Order", converter: (IValueConverter)LookupResource("OrderIsVisibleConverter"), converterParameter: "Asc"));
            dateSortStack.Children.Add(dateAscendingIcon);

            var dateDescendingIcon = new SvgCachedImage
            {
                Source = SvgResource("resource://PelsaTix.Resources.SVGs.New.Icon_Date_Descending.svg"),
                WidthRequest = 30,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            dateDescendingIcon.SetBinding(IsVisibleProperty, new Binding("Order", converter: (IValueConverter)LookupResource("OrderIsVisibleConverter"), converterParameter: "Desc"));
            dateSortStack.Children.Add(dateDescendingIcon);

            sortStack.Children.Add(dateSortStack);

            var nameSortStack = new StackLayout
            {
                Margin = new Thickness(0),
                Spacing = 0,
                Padding = new Thickness(5, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            nameSortStack.SetBinding(IsVisibleProperty, new Binding("Type", converter: (IValueConverter)LookupResource("TypeIsVisibleConverter"), converterParameter: "Name"));

            var nameAscendingIcon = new SvgCachedImage
            {
                Source = SvgResource("resource://PelsaTix.Resources.SVGs.New.Icon_Name_Date_Ascending.svg"),
                WidthRequest = 30,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            nameAscendingIcon.SetBinding(IsVisibleProperty, new Binding("Order", converter: (IValueConverter)LookupResource("OrderIsVisibleConverter"), converterParameter: "Asc"));
            nameSortStack.Children.Add(nameAscendingIcon);

            var nameDescendingIcon = new SvgCachedImage
            {
                Source = SvgResource("resource://PelsaTix.Resources.SVGs.New.Icon_Name_Descending.svg"),
                WidthRequest = 30,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            nameDescendingIcon.SetBinding(IsVisibleProperty, new Binding("Order", converter: (IValueConverter)LookupResource("OrderIsVisibleConverter"), converterParameter: "Desc"));
            nameSortStack.Children.Add(nameDescendingIcon);

            sortStack.Children.Add(nameSortStack);
            sortButton.Content = sortStack;
            headerGrid.Children.Add(sortButton);

            contentGrid.Children.Add(headerGrid);

            // Lists
            var listsStack = new StackLayout
            {
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(listsStack, 1);

            var savedSearchesStack = new StackLayout
            {
                Padding = new Thickness(10, 5, 10, 0),
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            savedSearchesStack.SetBinding(IsVisibleProperty, "ShowNormal");

            var savedSearchesList = new CollectionView
            {
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            savedSearchesList.SetBinding(ItemsView.ItemsSourceProperty, "SavedSearches");

            var savedSearchesEmptyGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            savedSearchesEmptyGrid.SetBinding(IsVisibleProperty, new Binding("EmptyList", converter: (IValueConverter)LookupResource("InvertBool")));

            var savedSearchesEmptyStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center
            };
            savedSearchesEmptyStack.SetBinding(IsVisibleProperty, new Binding("IsBusy", converter: (IValueConverter)LookupResource("InvertBool")));

            savedSearchesEmptyStack.Children.Add(new SvgCachedImage
            {
                Source = SvgResource("resource://PelsaTix.Resources.SVGs.SavedSearches.disk.svg"),
                HeightRequest = 120,
                Margin = new Thickness(0, 0, 0, 30)
            });
            savedSearchesEmptyStack.Children.Add(new Label
            {
                Style = (Style)LookupResource("EmptySSTitle"),
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "You have no saved searches",
                Margin = new Thickness(0, 0, 0, 10)
            });
            savedSearchesEmptyStack.Children.Add(new Label
            {
                Style = (Style)LookupResource("EmptySSTxt"),
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "Make your job hunt easier by creating a saved search. Click the + symbol to create one."
            });
            savedSearchesEmptyGrid.Children.Add(savedSearchesEmptyStack);
            savedSearchesList.EmptyView = savedSearchesEmptyGrid;

            var savedSearchesTemplate = new DataTemplate();
            var savedSearchesTemplateLoader = new SavedSearchItemTemplate
            {
                parentValues = new object[] { savedSearchesTemplate, savedSearchesList, savedSearchesStack, listsStack, contentGrid, pageGrid, this },
                root = this
            };
            ((Xamarin.Forms.Internals.IDataTemplate)savedSearchesTemplate).LoadTemplate = savedSearchesTemplateLoader.LoadDataTemplate;
            savedSearchesList.ItemTemplate = savedSearchesTemplate;

            savedSearchesStack.Children.Add(savedSearchesList);
            listsStack.Children.Add(savedSearchesStack);

            var notifSearchesStack = new StackLayout
            {
                Padding = new Thickness(10, 5, 10, 0),
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            notifSearchesStack.SetBinding(IsVisibleProperty, new Binding("ShowNormal", converter: (IValueConverter)LookupResource("InvertBool")));

            var notifSearchesList = new CollectionView
            {
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            notifSearchesList.SetBinding(ItemsView.ItemsSourceProperty, "SavedSearchesNotifs");

            var notifEmptyGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            notifEmptyGrid.SetBinding(IsVisibleProperty, new Binding("EmptyNotifList", converter: (IValueConverter)LookupResource("InvertBool")));

            var notifEmptyStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center
            };
            notifEmptyStack.SetBinding(IsVisibleProperty, new Binding("IsBusy", converter: (IValueConverter)LookupResource("InvertBool")));

            notifEmptyStack.Children.Add(new SvgCachedImage
            {
                Source = SvgResource("resource://PelsaTix.Resources.SVGs.SavedSearches.jobAlertBig.svg"),
                HeightRequest = 120,
                Margin = new Thickness(0, 0, 0, 30),
                VerticalOptions = LayoutOptions.Center
            });
            notifEmptyStack.Children.Add(new Label
            {
                Style = (Style)LookupResource("EmptySSTitle"),
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "You have no job alerts",
                Margin = new Thickness(0, 0, 0, 10)
            });
            notifEmptyStack.Children.Add(new Label
            {
                Style = (Style)LookupResource("EmptySSTxt"),
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "Create a job alert to get notified of new jobs that match your job search."
            });
            notifEmptyGrid.Children.Add(notifEmptyStack);
            notifSearchesList.EmptyView = notifEmptyGrid;

            var notifSearchesTemplate = new DataTemplate();
            var notifSearchesTemplateLoader = new SavedSearchItemTemplate
            {
                parentValues = new object[] { notifSearchesTemplate, notifSearchesList, notifSearchesStack, listsStack, contentGrid, pageGrid, this },
                root = this
            };
            ((Xamarin.Forms.Internals.IDataTemplate)notifSearchesTemplate).LoadTemplate = notifSearchesTemplateLoader.LoadDataTemplate;
            notifSearchesList.ItemTemplate = notifSearchesTemplate;

            notifSearchesStack.Children.Add(notifSearchesList);
            listsStack.Children.Add(notifSearchesStack);

            contentGrid.Children.Add(listsStack);

            // Add button
            var addButton = new SvgCachedImage
            {
                Source = SvgResource("resource://PelsaTix.Resources.SVGs.SavedSearches.AddSS.svg"),
                HeightRequest = 70,
                WidthRequest = 65,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End,
                Margin = new Thickness(5, 5)
            };
            Grid.SetRow(addButton, 1);
            var addTap = new TapGestureRecognizer();
            addTap.SetBinding(TapGestureRecognizer.CommandProperty, "AddCommand");
            addTap.Tapped += TapGestureRecognizer_Tapped;
            addButton.GestureRecognizers.Add(addTap);
            contentGrid.Children.Add(addButton);

            // Busy indicator
            var busyGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star }
                },
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(busyGrid, 1);
            busyGrid.SetBinding(IsVisibleProperty, "IsBusy");

            var activityIndicator = new ActivityIndicator
            {
                Style = (Style)LookupResource("Activity"),
                Scale = Device.RuntimePlatform == Device.Android ? 1d : Device.RuntimePlatform == Device.iOS ? 3d : 0d
            };
            Grid.SetRow(activityIndicator, 0);
            activityIndicator.SetBinding(IsVisibleProperty, "IsBusy");
            activityIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
            busyGrid.Children.Add(activityIndicator);
            contentGrid.Children.Add(busyGrid);

            pageGrid.Children.Add(contentGrid);

            var bar = new BoxView
            {
                HeightRequest = 2,
                BackgroundColor = Color.FromRgb(95, 97, 99),
                Opacity = 0.7
            };
            Grid.SetRow(bar, 1);
            pageGrid.Children.Add(bar);

            BrowseItemsPage = this;
            Add = addButton;
            Bar = bar;

            Content = pageGrid;
        }
    }
}
