/*
 * Builds the template for each search option on this page: a styled pill with a label bound to the
 * item's Text. Tapping the pill runs the view model's SearchOptionTapped command, with the item as
 * the parameter.
 */
using PelsaTix.ViewModels;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelsaTix.Views
{
	public partial class AddSavedSearchPage : ContentPage
	{
		private DataTemplate CreateSearchOptionTemplate()
		{
			return new DataTemplate(() =>
			{
				var container = new StackLayout
				{
					Padding = new Thickness(0),
					Spacing = 0,
					Margin = new Thickness(0)
				};

				var pill = new Frame
				{
					Style = FindResource("HomePill") as Style
				};

				var tap = new TapGestureRecognizer();
				// Inside the template the binding context is the option item, so the command is
				// found on the nearest ancestor context of the view model type.
				tap.SetBinding(TapGestureRecognizer.CommandProperty,
					new Binding("SearchOptionTapped",
						source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(AddSavedSearchViewModel))));
				// The path "." passes the bound option item itself.
				tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
				pill.GestureRecognizers.Add(tap);

				var grid = new Grid();
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

				var label = new Label
				{
					Style = FindResource("FontLabel") as Style,
					TextColor = Color.Black,
					FontSize = 16
				};
				Grid.SetColumn(label, 0);
				label.SetBinding(Label.TextProperty, "Text");

				grid.Children.Add(label);
				pill.Content = grid;
				container.Children.Add(pill);

				return container;
			});
		}

		private object FindResource(string key)
		{
			// Page resources are checked first, so a page-level style overrides an application one
			// with the same key.
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value;

			if (Application.Current != null && Application.Current.Resources != null
				&& Application.Current.Resources.TryGetValue(key, out value))
				return value;

			// When neither has the key, the `as Style` casts above yield null.
			return null;
		}
	}
}
