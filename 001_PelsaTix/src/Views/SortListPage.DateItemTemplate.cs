/*
 * Builds in code the view for one date entry in the sort popup: a stack of two pill frames that
 * both show the item's Name. One pill's visibility is bound directly to the item's Selected value,
 * the other's through the InvertBool resource converter. Tapping either pill runs
 * DateSelectCommand on the nearest ancestor SortListViewModel. Styles and the converter are looked
 * up by key in application resources.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using PelsaTix.Models;
using PelsaTix.ViewModels;

namespace PelsaTix.Views
{
    public partial class SortListPage : PopupPage
    {
		private sealed class DateItemTemplate
		{
			internal object LoadDataTemplate()
			{
				var layout = new StackLayout
				{
					Padding = new Thickness(0),
					Spacing = 0,
					Margin = new Thickness(0)
				};

				var unselectedVisibility = new Binding("Selected", converter: FindResource("InvertBool") as IValueConverter);
				layout.Children.Add(CreatePill("Pill", unselectedVisibility, Color.FromRgb(0x21, 0x24, 0x27)));

				var selectedVisibility = new Binding("Selected");
				layout.Children.Add(CreatePill("PillSelected", selectedVisibility, Color.White));

				return layout;
			}

			private static Frame CreatePill(string styleKey, BindingBase visibility, Color textColor)
			{
				var frame = new Frame();
				frame.SetBinding(VisualElement.IsVisibleProperty, visibility);
				frame.Style = FindResource(styleKey) as Style;

				var tap = new TapGestureRecognizer();
				// The pill's own binding context is the date item, so the command is found by
				// walking up to the first ancestor whose binding context is a SortListViewModel.
				var viewModelSource = new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(SortListViewModel));
				tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("DateSelectCommand", source: viewModelSource));
				// The "." path passes the bound item itself as the command parameter.
				tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
				frame.GestureRecognizers.Add(tap);

				var grid = new Grid
				{
					ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Auto } }
				};

				var label = new Label
				{
					Style = FindResource("FontLabel") as Style,
					TextColor = textColor,
					FontSize = 17
				};
				Grid.SetColumn(label, 0);
				label.SetBinding(Label.TextProperty, "Name");

				grid.Children.Add(label);
				frame.Content = grid;
				return frame;
			}

			private static object FindResource(string key)
			{
				object value = null;
				// When there is no current application or the key is absent, null is returned, and
				// the callers' as-casts then leave the style or converter null.
				Application.Current?.Resources.TryGetValue(key, out value);
				return value;
			}
		}
	}
}
