/*
 * Builds the template for one sort option as a rounded frame that holds a hidden radio-style
 * marker next to the option's own content. The frame carries a visual state group whose Checked
 * and Unchecked states change its background colour. The three marker ellipses are registered by
 * name on the frame so that template lookups can find them.
 */
using Rg.Plugins.Popup.Pages;
using PelsaTix.ViewModels;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Shapes;

namespace PelsaTix.Views
{
	public partial class SortListPage : PopupPage
	{
		/// <summary>
		/// The lambda runs each time the template is applied, so every templated control gets its
		/// own ellipses, grids and name scope.
		/// </summary>
		private static ControlTemplate CreateSortOptionTemplate ()
		{
			return new ControlTemplate (() =>
			{
				var fillUncheck = new Ellipse
				{
					Fill = new SolidColorBrush (Color.White),
					HeightRequest = 18,
					HorizontalOptions = LayoutOptions.Center,
					Stroke = new SolidColorBrush (Color.FromHex ("#2E2545")),
					StrokeThickness = 2,
					VerticalOptions = LayoutOptions.Center,
					WidthRequest = 18,
					StyleId = "FillUncheck"
				};

				var fillCheck = new Ellipse
				{
					Fill = new SolidColorBrush (Color.White),
					HeightRequest = 18,
					HorizontalOptions = LayoutOptions.Center,
					Stroke = new SolidColorBrush (Color.FromHex ("#00aeef")),
					StrokeThickness = 2,
					VerticalOptions = LayoutOptions.Center,
					WidthRequest = 18,
					StyleId = "FillCheck"
				};

				var check = new Ellipse
				{
					BackgroundColor = Color.Transparent,
					Fill = new SolidColorBrush (Color.FromHex ("#00aeef")),
					HeightRequest = 10,
					HorizontalOptions = LayoutOptions.Center,
					Stroke = new SolidColorBrush (Color.FromHex ("#00aeef")),
					StrokeThickness = 0,
					VerticalOptions = LayoutOptions.Center,
					WidthRequest = 10,
					StyleId = "Check"
				};

				// The marker starts hidden, so none of its ellipses show unless something sets
				// IsVisible. Grid children with no row or column stack in one cell in the order
				// they are added, so the 10-unit dot draws over the 18-unit rings.
				var markerGrid = new Grid
				{
					IsVisible = false,
					HeightRequest = 20,
					HorizontalOptions = LayoutOptions.End,
					VerticalOptions = LayoutOptions.Start,
					WidthRequest = 20
				};
				markerGrid.Children.Add (fillUncheck);
				markerGrid.Children.Add (fillCheck);
				markerGrid.Children.Add (check);

				var contentGrid = new Grid
				{
					Margin = new Thickness (4)
				};
				contentGrid.Children.Add (markerGrid);
				// The presenter is added after the marker, so it shares the same cell and draws
				// above it.
				contentGrid.Children.Add (new ContentPresenter ());

				var checkedState = new VisualState { Name = "Checked" };
				checkedState.Setters.Add (new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Green });

				var uncheckedState = new VisualState { Name = "Unchecked" };
				uncheckedState.Setters.Add (new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Gray });

				var checkedStates = new VisualStateGroup { Name = "CheckedStates" };
				checkedStates.States.Add (checkedState);
				checkedStates.States.Add (uncheckedState);

				var frame = new Frame
				{
					BorderColor = Color.Transparent,
					Padding = new Thickness (0),
					HasShadow = false,
					CornerRadius = 5f,
					Content = contentGrid
				};
				VisualStateManager.SetVisualStateGroups (frame, new VisualStateGroupList { checkedStates });

				var nameScope = new NameScope ();
				// Names are registered on the template root frame; lookups by these names only
				// resolve through this scope.
				NameScope.SetNameScope (frame, nameScope);
				((INameScope)nameScope).RegisterName ("FillUncheck", fillUncheck);
				((INameScope)nameScope).RegisterName ("FillCheck", fillCheck);
				((INameScope)nameScope).RegisterName ("Check", check);

				return frame;
			});
		}
	}
}
