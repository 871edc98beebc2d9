/*
 * Shows the home page's search options as tappable pills built in code. The constructor binds the
 * list to SearchOptions and gives it a template that builds one styled frame per option, with a
 * label showing the option's Text.
 */
using PelsaTix.Resources.TextResourcing;
using PelsaTix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelsaTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HomePage : ContentPage
	{
		public HomePage()
		{
			InitializeComponent();
			// The path is resolved against the page's binding context.
			searchTypes.SetBinding(ItemsView.ItemsSourceProperty, "SearchOptions");
			searchTypes.ItemTemplate = new DataTemplate(CreateSearchOptionPill);
		}

		private static object CreateSearchOptionPill()
		{
			var layout = new StackLayout
			{
				Padding = new Thickness(0),
				Spacing = 0,
				Margin = new Thickness(0)
			};

			var frame = new Frame();
			frame.SetDynamicResource(VisualElement.StyleProperty, "HomePill");

			var tapGesture = new TapGestureRecognizer();
			// Each pill's binding context is its option item, so the command is looked up on the
			// nearest ancestor binding context of type HomeViewModel.
			tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
				new Binding("SearchOptionTapped",
					source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(HomeViewModel))));
			// The "." path passes the tapped option item itself as the command parameter.
			tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
			frame.GestureRecognizers.Add(tapGesture);

			var grid = new Grid
			{
				ColumnDefinitions = new ColumnDefinitionCollection
				{
					new ColumnDefinition { Width = GridLength.Auto }
				}
			};

			var label = new Label();
			Grid.SetColumn(label, 0);
			label.SetDynamicResource(VisualElement.StyleProperty, "FontLabel");
			label.TextColor = Color.Black;
			label.FontSize = 16;
			label.SetBinding(Label.TextProperty, "Text");

			grid.Children.Add(label);
			frame.Content = grid;
			layout.Children.Add(frame);
			return layout;
		}
	}
}
