/*
 * Builds the CV list page in code; bindings to HasCV, IsBusy and CvList choose whether the list,
 * the no-CV panel or the spinner is shown.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Svg.Forms;
using PelsaTix.ViewModels;
using PelsaTix.Models;
using PelsaTix.Resources.TextResourcing;
using Newtonsoft.Json;

namespace PelsaTix.Views
{
    public partial class CVListPage : ContentPage
    {
        private CVListPage BrowseItemsPage;
        private CollectionView ItemsListView;

        private static object GetResource(string key)
        {
            // A missing key throws here, because the resource dictionary indexer does not return
            // null.
            return Application.Current.Resources[key];
        }

        private void InitializeComponent()
        {
            BrowseItemsPage = this;
            this.SetBinding(TitleProperty, "Title");
            this.SetAppThemeColor(BackgroundColorProperty,
                (Color)GetResource("WindowBackgroundColor"),
                (Color)GetResource("WindowBackgroundColorDark"));

            var mainGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                },
                BackgroundColor = Color.FromHex("#EFF1F1")
            };

            var topLine = new BoxView
            {
                Style = (Style)GetResource("BoxLine"),
                Margin = new Thickness(0)
            };
            Grid.SetRow(topLine, 0);
            mainGrid.Children.Add(topLine);

            var headerGrid = new Grid
            {
                Padding = new Thickness(10),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                BackgroundColor = (Color)GetResource("LanvoToBlue")
            };
            headerGrid.SetBinding(IsVisibleProperty, "HasCV");

            var editIcon = new SvgCachedImage
            {
                Source = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("resource://PelsaTix.Resources.SVGs.New.Icon_Big_Edit.svg"),
                HeightRequest = 30,
                WidthRequest = 30,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(editIcon, 0);
            headerGrid.Children.Add(editIcon);

            var editLabel = new Label
            {
                Style = (Style)GetResource("MediumLabel"),
                TextColor = Color.White,
                Text = Mobile.editCVs
            };
            Grid.SetColumn(editLabel, 1);
            headerGrid.Children.Add(editLabel);
            mainGrid.Children.Add(headerGrid);

            var contentLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                Spacing = 0
            };
            Grid.SetRow(contentLayout, 1);

            var contentGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            contentGrid.SetBinding(IsVisibleProperty, new Binding("IsBusy", converter: (IValueConverter)GetResource("InvertBool")));

            var listLayout = new StackLayout
            {
                Padding = new Thickness(10),
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            listLayout.SetBinding(IsVisibleProperty, "HasCV");

            ItemsListView = new CollectionView
            {
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            ItemsListView.SetBinding(ItemsView.ItemsSourceProperty, "CvList");

            var emptyLayout = new StackLayout();
            emptyLayout.SetBinding(IsVisibleProperty, new Binding("CvList", converter: (IValueConverter)GetResource("ListIsNullOrEmptyConverter")));
            emptyLayout.Children.Add(new Label
            {
                Style = (Style)GetResource("MediumLabel"),
                Text = Mobile.noCvs
            });
            ItemsListView.EmptyView = emptyLayout;
            ItemsListView.ItemTemplate = new DataTemplate(CreateCVItemView);
            listLayout.Children.Add(ItemsListView);
            contentGrid.Children.Add(listLayout);

            var noCvLayout = new StackLayout
            {
                Padding = new Thickness(10, 5, 10, 0),
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(noCvLayout, 0);
            noCvLayout.SetBinding(IsVisibleProperty, new Binding("HasCV", converter: (IValueConverter)GetResource("InvertBool")));

            noCvLayout.Children.Add(new SvgCachedImage
            {
                Source = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("resource://PelsaTix.Resources.SVGs.bigCV.svg"),
                HeightRequest = 120,
                Margin = new Thickness(0, 0, 0, 30)
            });
            noCvLayout.Children.Add(new Label
            {
                Style = (Style)GetResource("EmptySSTitle"),
                HorizontalTextAlignment = TextAlignment.Center,
                Text = Mobile.noCVsTitle,
                Margin = new Thickness(0, 0, 0, 10)
            });
            noCvLayout.Children.Add(new Label
            {
                Style = (Style)GetResource("EmptySSTxt"),
                HorizontalTextAlignment = TextAlignment.Center,
                Text = Mobile.addCVLanvoTo,
                Margin = new Thickness(0, 0, 0, 10)
            });
            contentGrid.Children.Add(noCvLayout);
            contentLayout.Children.Add(contentGrid);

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
            busyGrid.SetBinding(IsVisibleProperty, "IsBusy");

            var activity = new ActivityIndicator
            {
                Style = (Style)GetResource("Activity"),
                Scale = Device.RuntimePlatform == Device.iOS ? 3d : 1d
            };
            Grid.SetRow(activity, 0);
            activity.SetBinding(IsVisibleProperty, "IsBusy");
            activity.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
            busyGrid.Children.Add(activity);
            contentLayout.Children.Add(busyGrid);
            mainGrid.Children.Add(contentLayout);

            var bottomLine = new BoxView
            {
                HeightRequest = 2,
                BackgroundColor = Color.FromHex("#5F6163"),
                Opacity = 0.7
            };
            Grid.SetRow(bottomLine, 2);
            mainGrid.Children.Add(bottomLine);

            Content = mainGrid;
        }
    }
}
