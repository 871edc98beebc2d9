/*
 * Builds a scale-animated popup card in code, with a close icon bound to CancelCommand, a list
 * bound to FullList and a Save button bound to OkCommand.
 */
using PelsaTix.ViewModels;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace PelsaTix.Views
{
    public partial class MultiItemSelectListPage : PopupPage
    {
        private MultiItemSelectListPage MultiListPage;

        public MultiItemSelectListPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Bindings name only view-model members, so they resolve once the page gets a
        /// BindingContext.
        /// </summary>
        private void InitializeComponent()
        {
            MultiListPage = this;
            StyleId = "MultiListPage";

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

            var card = new Xamarin.Forms.PancakeView.PancakeView
            {
                Margin = new Thickness(0, 40, 0, 0),
                Padding = new Thickness(0),
                CornerRadius = new CornerRadius(0),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            card.SetAppThemeColor(
                VisualElement.BackgroundColorProperty,
                (Color)Application.Current.Resources["CardBackground"],
                (Color)Application.Current.Resources["CardBackgroundDark"]);

            var mainStack = new StackLayout
            {
                Spacing = 0
            };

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
            closeTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(MultiItemSelectListViewModel.CancelCommand));
            closeImage.GestureRecognizers.Add(closeTap);
            headerStack.Children.Add(closeImage);

            var titleLabel = new Label
            {
                Text = "Refine Search",
                Style = (Style)Application.Current.Resources["TitleLbl"],
                Margin = new Thickness(13, 0, 0, 0),
                FontSize = 22,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            headerStack.Children.Add(titleLabel);
            mainStack.Children.Add(headerStack);

            var separator = new BoxView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 1,
                Color = Color.LightGray
            };
            mainStack.Children.Add(separator);

            var contentGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = new GridLength(70) }
                }
            };

            var itemsView = new CollectionView
            {
                ItemTemplate = new DataTemplate(CreateItemTemplate)
            };
            itemsView.SetBinding(ItemsView.ItemsSourceProperty, nameof(MultiItemSelectListViewModel.FullList));
            contentGrid.Children.Add(itemsView);

            var buttonGrid = new Grid
            {
                Margin = new Thickness(10),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Fill,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            Grid.SetRow(buttonGrid, 1);

            var saveButton = new Button
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Text = "Save",
                Style = (Style)Application.Current.Resources["PaddedButton"],
                Padding = new Thickness(0),
                Margin = new Thickness(0)
            };
            saveButton.SetBinding(Button.CommandProperty, nameof(MultiItemSelectListViewModel.OkCommand));
            buttonGrid.Children.Add(saveButton);
            contentGrid.Children.Add(buttonGrid);

            mainStack.Children.Add(contentGrid);
            card.Content = mainStack;
            Content = card;
        }
    }
}
