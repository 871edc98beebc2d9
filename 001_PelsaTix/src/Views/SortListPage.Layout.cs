/*
 * Builds a scale-animated sort popup in code, with a close icon, date and name option rows, and a
 * save button.
 */
using AiForms.Layouts;
using FFImageLoading.Svg.Forms;
using PelsaTix.Resources.TextResourcing;
using MvvmHelpers;
using MvvmHelpers.Commands;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelsaTix.Views
{
    public partial class SortListPage : PopupPage
    {
        public SortListPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Every binding here resolves against the page's BindingContext, which this method never
        /// sets.
        /// </summary>
        private void InitializeComponent()
        {
            Resources = new ResourceDictionary();
            Resources.Add("LightRadioButtonColor", Color.FromRgb(243, 242, 241));
            Resources.Add("DarkRadioButtonColor", Color.FromRgb(155, 154, 153));

            var themeRadioTemplate = CreateSortOptionTemplate();
            Resources.Add("ThemeRadioTemplate", themeRadioTemplate);

            var radioButtonStyle = new Style(typeof(RadioButton));
            radioButtonStyle.Setters.Add(new Setter { Property = TemplatedView.ControlTemplateProperty, Value = themeRadioTemplate });
            Resources.Add(radioButtonStyle);

            Animation = new ScaleAnimation
            {
                DurationIn = 400,
                DurationOut = 300,
                EasingIn = Easing.SinOut,
                EasingOut = Easing.SinIn,
                HasBackgroundAnimation = true,
                PositionIn = MoveAnimationOptions.Center,
                PositionOut = MoveAnimationOptions.Center,
                ScaleIn = 1.2,
                ScaleOut = 0.8
            };

            var frame = new Frame
            {
                Margin = new Thickness(0, 40, 0, 0),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            frame.SetOnAppTheme(VisualElement.BackgroundColorProperty,
                Application.Current.Resources["CardBackground"],
                Application.Current.Resources["CardBackgroundDark"]);

            var contentStack = new StackLayout { Spacing = 0 };

            var headerStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(10)
            };

            var closeImage = new SvgCachedImage
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(3, 0, 5, 0),
                Source = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("resource://PelsaTix.Resources.SVGs.New.Icon_Close.svg"),
                HeightRequest = 20,
                WidthRequest = 20
            };
            var closeTap = new TapGestureRecognizer();
            closeTap.SetBinding(TapGestureRecognizer.CommandProperty, "CancelCommand");
            closeImage.GestureRecognizers.Add(closeTap);
            headerStack.Children.Add(closeImage);

            var titleLabel = new Label
            {
                Style = (Style)Application.Current.Resources["TitleLbl"],
                Text = Mobile.SSSorting,
                Margin = new Thickness(13, 0, 0, 0),
                FontSize = 22,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            headerStack.Children.Add(titleLabel);
            contentStack.Children.Add(headerStack);

            var sortByStack = new StackLayout { Margin = new Thickness(10) };

            var sortByLabel = new Label
            {
                Text = Mobile.sortBy,
                FontFamily = "OpenSansSemiBold",
                FontSize = 18,
                TextColor = Color.FromRgb(33, 36, 39),
                Margin = new Thickness(5, 0, 0, 0)
            };
            sortByStack.Children.Add(sortByLabel);

            var optionsGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = 40 },
                    new RowDefinition { Height = 40 }
                },
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            RadioButtonGroup.SetGroupName(optionsGrid, "RadioGroup");

            var sortByToIsVisibleConverter = (IValueConverter)Application.Current.Resources["SortByToIsVisibleConverter"];

            var dateStack = new StackLayout
            {
                Margin = new Thickness(5, 0, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            Grid.SetRow(dateStack, 0);
            dateStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowType", converter: sortByToIsVisibleConverter, converterParameter: "Name|All"));

            var dateItemsLayout = new RepeatableWrapLayout
            {
                FlowDirection = FlowDirection.LeftToRight,
                Spacing = 4,
                IsSquare = false,
                ItemTemplate = new DataTemplate(new DateItemTemplate().LoadDataTemplate)
            };
            dateItemsLayout.SetBinding(RepeatableWrapLayout.ItemsSourceProperty, "DateItems");
            dateStack.Children.Add(dateItemsLayout);
            optionsGrid.Children.Add(dateStack);

            var nameStack = new StackLayout
            {
                Margin = new Thickness(5, 0, 0, 0),
                Orientation = StackOrientation.Horizontal
            };
            Grid.SetRow(nameStack, 1);
            nameStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowType", converter: sortByToIsVisibleConverter, converterParameter: "Date|All"));

            var nameItemsLayout = new RepeatableWrapLayout
            {
                FlowDirection = FlowDirection.LeftToRight,
                Spacing = 4,
                IsSquare = false,
                ItemTemplate = new DataTemplate(new NameItemTemplate().LoadDataTemplate)
            };
            nameItemsLayout.SetBinding(RepeatableWrapLayout.ItemsSourceProperty, "NameItems");
            nameStack.Children.Add(nameItemsLayout);
            optionsGrid.Children.Add(nameStack);

            sortByStack.Children.Add(optionsGrid);
            contentStack.Children.Add(sortByStack);

            var buttonStack = new StackLayout
            {
                Margin = new Thickness(10),
                Orientation = StackOrientation.Horizontal
            };

            var saveButton = new Button
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Text = "Save",
                Style = (Style)Application.Current.Resources["PaddedButton"],
                Padding = new Thickness(0),
                Margin = new Thickness(0)
            };
            saveButton.SetBinding(Button.CommandProperty, "OkCommand");
            buttonStack.Children.Add(saveButton);
            contentStack.Children.Add(buttonStack);

            frame.Content = contentStack;
            Content = frame;
        }
    }
}
