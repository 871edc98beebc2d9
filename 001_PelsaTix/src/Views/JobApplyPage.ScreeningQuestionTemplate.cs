/*
 * Builds the item template for the screening-question list on the job application page, with each
 * item bound to one question object. The question's Text fills the title and also drives, through
 * a converter, whether the whole row is visible. CurrentAnswer feeds two labels, each with its own
 * converter, to choose between showing the answer and a "Not answered" placeholder. Tapping a row
 * sends that question to a command on the page's view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using PelsaTix.Helpers;
using PelsaTix.Models;
using PelsaTix.ViewModels;
using FFImageLoading.Svg.Forms;

namespace PelsaTix.Views
{
	public partial class JobApplyPage : ContentPage
	{
		public DataTemplate LoadDataTemplate()
		{
			// The factory runs once for each realized cell, so every item gets its own controls
			// and bindings.
			return new DataTemplate(() =>
			{
				var outerStackLayout = new StackLayout();
				var questionStackLayout = new StackLayout { Orientation = StackOrientation.Vertical };
				var qGrid = new Grid { Margin = new Thickness(0, 5), ColumnDefinitions = new ColumnDefinitionCollection { new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }, new ColumnDefinition { Width = GridLength.Auto } } };
				var questionLabel = new Label { Style = (Style)App.Current.Resources["AppQTitle"], FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };
				questionLabel.SetBinding(Label.TextProperty, new Binding("Text"));
				var tapQ = new TapGestureRecognizer();
				// The item's binding context is the question itself, so the command is looked up
				// on the nearest ancestor binding context of type JobApplyViewModel.
				tapQ.SetBinding(TapGestureRecognizer.CommandProperty,new Binding("OpQuestionCommand",source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(JobApplyViewModel))));
				// "." passes the whole bound question as the command parameter.
				tapQ.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
				// The tap recognizer sits on the inner stack, so taps on the title, icon, answer
				// or divider all reach it.
				questionStackLayout.GestureRecognizers.Add(tapQ);
				outerStackLayout.SetBinding(VisualElement.IsVisibleProperty,new Binding("Text",converter:new NullBoolToggleConverter()));
				questionStackLayout.Margin = new Thickness(10, 0);
				var qIcon = new SvgCachedImage { Source = "resource://PelsaTix.Resources.SVGs.JobApp.pencil.svg",
					HeightRequest = 20,
					WidthRequest = 22,
					VerticalOptions= LayoutOptions.Start,
					HorizontalOptions =LayoutOptions.End};

				qGrid.Children.Add(questionLabel);
				// Column 1 is Auto width, so the icon keeps its size while the label, added at
				// column 0, takes the remaining star width.
				qGrid.Children.Add(qIcon, 1, 0);

				var replyLabel = new Label { Style= (Style)App.Current.Resources["AppQAnswer"] };
				replyLabel.SetBinding(Label.TextProperty, new Binding("CurrentAnswer"));
				replyLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("CurrentAnswer",converter:new NullBoolToggleConverter()));

				var replyLabelNotAnswered = new Label { Style = (Style)App.Current.Resources["AppQNoAnswer"], Text = "Not answered" };
				replyLabelNotAnswered.SetBinding(VisualElement.IsVisibleProperty, new Binding("CurrentAnswer",converter:new IsNullBoolToggleConverter()));

				var boxView = new BoxView { HeightRequest = 2,BackgroundColor = Color.FromHex("#F2F2F2"),HorizontalOptions = LayoutOptions.FillAndExpand };
				questionStackLayout.Children.Add(qGrid);		
				questionStackLayout.Children.Add(replyLabelNotAnswered);
				questionStackLayout.Children.Add(replyLabel);
				questionStackLayout.Children.Add(boxView);
				outerStackLayout.Children.Add(questionStackLayout);
				return outerStackLayout;
			});
		}
	}
}
