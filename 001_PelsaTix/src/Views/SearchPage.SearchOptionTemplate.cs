using System.Collections.Generic;
using PelsaTix.Models;
using PelsaTix.ViewModels;
using Xamarin.Forms;

namespace PelsaTix.Views
{
	public partial class SearchPage : ContentPage
	{
		private sealed partial class SearchOptionTemplate
		{
			/// <summary>
			/// Searched in array order for resources before the application's own dictionary.
			/// </summary>
			internal object[] parentValues;

			internal object LoadDataTemplate()
			{
				var stackLayout = new StackLayout();
				stackLayout.Padding = new Thickness(0.0);
				stackLayout.Spacing = 0.0;
				stackLayout.Margin = new Thickness(0.0);

				var frame = new Frame();
				frame.Style = (Style)FindResource("HomePill");

				var tapGesture = new TapGestureRecognizer();
				// The item's own BindingContext is the item, so the command is found on the
				// nearest ancestor whose binding context is a SearchViewModel.
				var searchViewModelSource = new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(SearchViewModel));
				tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("SearchOptionTapped", source: searchViewModelSource));
				// "." passes the tapped item itself as the command parameter.
				tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
				frame.GestureRecognizers.Add(tapGesture);

				var grid = new Grid();
				grid.ColumnDefinitions = new ColumnDefinitionCollection
				{
					new ColumnDefinition { Width = GridLength.Auto }
				};

				var label = new Label();
				Grid.SetColumn(label, 0);
				label.Style = (Style)FindResource("FontLabel");
				label.TextColor = Color.Black;
				label.FontSize = 16.0;
				label.SetBinding(Label.TextProperty, new Binding(nameof(SelectableItem.Text)));

				grid.Children.Add(label);
				frame.Content = grid;
				stackLayout.Children.Add(frame);
				return stackLayout;
			}

			/// <summary>
			/// A key found in no parent and not in the application resources throws
			/// KeyNotFoundException, so a missing style fails the whole template.
			/// </summary>
			private object FindResource(string key)
			{
				if (parentValues != null)
				{
					foreach (object parent in parentValues)
					{
						if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out object value))
							return value;
					}
				}

				if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out object appValue))
					return appValue;

				throw new KeyNotFoundException($"StaticResource not found for key {key}");
			}
		}
	}
}
