/*
 * Builds the view for one selectable CV entry as two stacked cards, one shown while the bound
 * item's Selected is false and the other while it is true. Both cards get their own tap recognizer
 * and their own copy of the same content, so the item looks different when selected but behaves
 * the same. A tap on either card runs CVCommand from the nearest ancestor AnswerCVViewModel and
 * passes the item itself. Styles and the InvertBool converter are read from
 * Application.Current.Resources, so those keys must exist before the template loads.
 */
using PelsaTix.Models;
using PelsaTix.Resources.TextResourcing;
using PelsaTix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;
namespace PelsaTix.Views
{
    public partial class CVSelectPage : ContentPage
    {
		private sealed class CVItemTemplate
		{
			internal object[] parentValues;
			internal CVSelectPage root;

			/// <summary>
			/// Each call builds a new view tree. The local root hides the field of the same name,
			/// so root here is the outer StackLayout, whose 5-unit bottom margin spaces the list
			/// items apart.
			/// </summary>
			internal object LoadDataTemplate()
			{
				StackLayout root = new StackLayout { Margin = new Thickness(0, 0, 0, 5) };

				// shown while the CV is not selected
				PancakeView cv = new PancakeView
				{
					CornerRadius = new CornerRadius(5),
					IsClippedToBounds = true,
					Padding = new Thickness(0, 0, 0, 0),
					Border = new Border { Color = Color.FromHex("#CED9E2"), Thickness = 1 },
					Margin = new Thickness(0, 0, 1, 0),
				};
				// InvertBool flips Selected, while cvSelected binds to Selected directly, so a
				// value of true or false shows exactly one of the two cards.
				cv.SetBinding(VisualElement.IsVisibleProperty, new Binding("Selected", converter: (IValueConverter)Application.Current.Resources["InvertBool"]));
				cv.Style = (Style)Application.Current.Resources["SSItem"];
				cv.GestureRecognizers.Add(CreateTapGesture());
				// Content is built again for each card rather than shared, because a view can have
				// only one parent.
				cv.Content = CreateCardContent();
				root.Children.Add(cv);

				// shown while the CV is selected
				PancakeView cvSelected = new PancakeView
				{
					CornerRadius = new CornerRadius(5),
					IsClippedToBounds = true,
					Padding = new Thickness(0, 0, 0, 0),
					Margin = new Thickness(0),
				};
				cvSelected.SetBinding(VisualElement.IsVisibleProperty, "Selected");
				cvSelected.Style = (Style)Application.Current.Resources["SSItemSelected"];
				cvSelected.GestureRecognizers.Add(CreateTapGesture());
				cvSelected.Content = CreateCardContent();
				root.Children.Add(cvSelected);

				return root;
			}

			private static TapGestureRecognizer CreateTapGesture()
			{
				TapGestureRecognizer cvTapGesture = new TapGestureRecognizer();
				// The binding walks up the tree to the nearest BindingContext of type
				// AnswerCVViewModel, because the card's own context is the item. The "." path then
				// passes that item as the command parameter.
				cvTapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("CVCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(AnswerCVViewModel))));
				cvTapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
				return cvTapGesture;
			}

			private static View CreateCardContent()
			{
				StackLayout content = new StackLayout();
				// Row 0 holds the title across both columns, and row 1 puts the date text in the
				// star column; the Auto column stays empty.
				Grid innerGrid = new Grid
				{
					ColumnDefinitions = new ColumnDefinitionCollection
					{
						new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
						new ColumnDefinition { Width = GridLength.Auto }
					},
					RowDefinitions = new RowDefinitionCollection
					{
						new RowDefinition { Height = GridLength.Auto },
						new RowDefinition { Height = GridLength.Auto }
					},
					Style = (Style)Application.Current.Resources["InnerJobCard"],
				};
				{
					Label cvJobTitle = new Label { Margin = new Thickness(5, 0, 0, 0) };
					cvJobTitle.SetValue(Grid.ColumnSpanProperty, 2);
					cvJobTitle.SetValue(Grid.RowProperty, 0);
					cvJobTitle.SetBinding(Label.TextProperty, "Name");
					cvJobTitle.Style = (Style)Application.Current.Resources["SSTitle"];
					innerGrid.Children.Add(cvJobTitle);
				}
				{
					StackLayout cvCompany = new StackLayout { };
					cvCompany.SetValue(Grid.ColumnProperty, 0);
					cvCompany.SetValue(Grid.RowProperty, 1);
					{
						Label companyNameLabel = new Label { Margin = new Thickness(5, 0, 0, 0) };
						// Despite the variable name, this label shows DateString and is cut at the
						// end if too long.
						companyNameLabel.SetBinding(Label.TextProperty, "DateString");
						companyNameLabel.SetValue(Label.FontFamilyProperty, "OpenSansSemiBold");
						companyNameLabel.SetValue(Label.FontSizeProperty, 16.0);
						companyNameLabel.SetValue(Label.LineBreakModeProperty, LineBreakMode.TailTruncation);
						companyNameLabel.SetValue(Label.TextColorProperty, Color.FromRgb(102, 102, 102));
						cvCompany.Children.Add(companyNameLabel);
					}
					innerGrid.Children.Add(cvCompany);
				}
				content.Children.Add(innerGrid);
				return content;
			}
		}
	}
}
