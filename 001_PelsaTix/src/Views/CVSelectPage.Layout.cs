/*
 * Builds the CV selection page in code, where bindings on IsBusy and HasCVs switch between a
 * spinner, the CV list with a Save button, and an upload prompt.
 */
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using TextResources = PelsaTix.Resources.TextResourcing;

namespace PelsaTix.Views
{
    public partial class CVSelectPage : ContentPage
    {
        private CollectionView ItemsListView;

        public CVSelectPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Looks up shared styles, colors and converters by key in the application-wide resource
        /// dictionary.
        /// </summary>
        private static object FindResource(string key)
        {
            return Application.Current.Resources[key];
        }

        private void InitializeComponent()
        {
            Shell.SetTabBarIsVisible(this, false);
            this.SetBinding(TitleProperty, "Title");
            this.SetAppThemeColor(BackgroundColorProperty,
                (Color)FindResource("WindowBackgroundColor"),
                (Color)FindResource("WindowBackgroundColorDark"));

            // Shell title bar
            var titleGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            if (Device.RuntimePlatform == Device.iOS)
            {
                titleGrid.HeightRequest = 44;
                titleGrid.VerticalOptions = LayoutOptions.Center;
            }

            var titleLabel = new Label
            {
                Style = (Style)FindResource("HeaderTitle"),
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            titleLabel.SetBinding(Label.TextProperty, "Title");
            Grid.SetColumn(titleLabel, 0);
            titleGrid.Children.Add(titleLabel);
            Shell.SetTitleView(this, titleGrid);

            // Page content
            var rootGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                },
                BackgroundColor = Color.FromHex("#EFF1F1")
            };

            var headerLine = new BoxView
            {
                Style = (Style)FindResource("BoxLine"),
                Margin = new Thickness(0)
            };
            Grid.SetRow(headerLine, 0);
            rootGrid.Children.Add(headerLine);

            var bodyLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromHex("#EFF1F1")
            };
            Grid.SetRow(bodyLayout, 1);

            var contentLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            contentLayout.SetBinding(IsVisibleProperty,
                new Binding("IsBusy", converter: (IValueConverter)FindResource("InvertBool")));

            // CV list
            var cvGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                },
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            cvGrid.SetBinding(IsVisibleProperty, "HasCVs");

            var listLayout = new StackLayout
            {
                Padding = new Thickness(10),
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(listLayout, 0);

            ItemsListView = new CollectionView
            {
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            ItemsListView.SetBinding(ItemsView.ItemsSourceProperty, "CvList");

            var emptyLayout = new StackLayout();
            emptyLayout.SetBinding(IsVisibleProperty,
                new Binding("CvList", converter: (IValueConverter)FindResource("ListIsNullOrEmptyConverter")));
            emptyLayout.Children.Add(new Label
            {
                Style = (Style)FindResource("MediumLabel"),
                Text = TextResources.JobApply.noCvsApply
            });
            ItemsListView.EmptyView = emptyLayout;

            var templateLoader = new CVItemTemplate();
            var itemTemplate = new DataTemplate(templateLoader.LoadDataTemplate);
            templateLoader.parentValues = new object[]
            {
                itemTemplate, ItemsListView, listLayout, cvGrid, contentLayout, bodyLayout, rootGrid, this
            };
            templateLoader.root = this;
            ItemsListView.ItemTemplate = itemTemplate;

            listLayout.Children.Add(ItemsListView);
            cvGrid.Children.Add(listLayout);

            var footerLayout = new StackLayout
            {
                Margin = new Thickness(0),
                Spacing = 0,
                BackgroundColor = Color.White
            };
            Grid.SetRow(footerLayout, 1);
            footerLayout.Children.Add(new BoxView
            {
                HeightRequest = 2,
                BackgroundColor = Color.FromHex("#5F6163"),
                Opacity = 0.7
            });

            var saveButton = new Button
            {
                Margin = new Thickness(10),
                Style = (Style)FindResource("Button"),
                Text = "Save"
            };
            saveButton.SetBinding(Button.CommandProperty, "SaveCommand");
            footerLayout.Children.Add(saveButton);
            cvGrid.Children.Add(footerLayout);

            contentLayout.Children.Add(cvGrid);

            // No CVs yet
            var noCvGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            noCvGrid.SetBinding(IsVisibleProperty,
                new Binding("HasCVs", converter: (IValueConverter)FindResource("InvertBool")));

            var noCvLayout = new StackLayout
            {
                Padding = new Thickness(10, 5, 10, 0),
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(noCvLayout, 0);

            noCvLayout.Children.Add(new SvgCachedImage
            {
                Source = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter()
                    .ConvertFromInvariantString("resource://PelsaTix.Resources.SVGs.bigCV.svg"),
                HeightRequest = 120,
                Margin = new Thickness(0, 0, 0, 30)
            });

            noCvLayout.Children.Add(new Label
            {
                Style = (Style)FindResource("EmptySSTitle"),
                HorizontalTextAlignment = TextAlignment.Center,
                Text = TextResources.Mobile.noCVsTitle,
                Margin = new Thickness(0, 0, 0, 10)
            });

            noCvLayout.Children.Add(new Label
            {
                Style = (Style)FindResource("EmptySSTxt"),
                HorizontalTextAlignment = TextAlignment.Center,
                Text = TextResources.Mobile.addCV,
                Margin = new Thickness(0, 0, 0, 10)
            });

            var formatsPanel = new PancakeView
            {
                Border = new Border
                {
                    Color = Color.FromHex("#B0C0C8"),
                    Thickness = 3,
                    DashPattern = (DashPattern)new DashPatternTypeConverter().ConvertFromInvariantString("4")
                },
                Margin = new Thickness(50, 0, 50, 20),
                BackgroundColor = Color.White
            };

            var formatsLayout = new StackLayout();
            formatsLayout.Children.Add(new Label
            {
                Text = "Accepted file formats:",
                TextColor = Color.FromHex("#212427"),
                FontSize = 16,
                FontFamily = "OpenSansSemiBold",
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, 6, 0, 2)
            });
            formatsLayout.Children.Add(new Label
            {
                Text = "DOC, DOCX, TXT, RTF, PDF up to 2MB",
                TextColor = Color.FromHex("#212427"),
                FontSize = 16,
                FontFamily = "OpenSans",
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, 0, 0, 6)
            });
            formatsPanel.Content = formatsLayout;
            noCvLayout.Children.Add(formatsPanel);

            var uploadButton = new Button
            {
                Text = TextResources.Mobile.uploadCV,
                Style = (Style)FindResource("Button")
            };
            uploadButton.SetBinding(Button.CommandProperty, "UploadCVCommand");
            noCvLayout.Children.Add(uploadButton);

            noCvGrid.Children.Add(noCvLayout);
            contentLayout.Children.Add(noCvGrid);
            bodyLayout.Children.Add(contentLayout);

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
            busyGrid.SetBinding(IsVisibleProperty, "IsBusy");

            var activityIndicator = new ActivityIndicator
            {
                Style = (Style)FindResource("Activity"),
                Scale = Device.RuntimePlatform == Device.iOS ? 3 : 1
            };
            Grid.SetRow(activityIndicator, 0);
            activityIndicator.SetBinding(IsVisibleProperty, "IsBusy");
            activityIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
            busyGrid.Children.Add(activityIndicator);

            bodyLayout.Children.Add(busyGrid);
            rootGrid.Children.Add(bodyLayout);

            Content = rootGrid;
        }
    }
}
