/*
 * Builds, in code, the row template that shows one job-application question: its title with a
 * pencil icon, the current answer or a "Not answered" text, any validation message, and a light
 * separator. Each row binds to its item's Text, CurrentAnswer and Validation properties. Tapping a
 * row runs ReqQuestionCommand on the nearest JobApplyViewModel up the binding-context chain and
 * passes the item itself. Styles and converters are fetched by key through LookupResource, which
 * checks page resources before application resources.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelsaTix.Models;
using PelsaTix.ViewModels;
using PelsaTix.Resources.TextResourcing;
namespace PelsaTix.Views
{
    public partial class JobApplyPage : ContentPage
    {
        DataTemplate BuildQuestionDataTemplate()
        {
            return new DataTemplate(() => {
                var questionLayout = new StackLayout();
                // Visibility of the whole row follows the item's Text through the NullBool
                // converter.
                questionLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("Text", converter: (IValueConverter)LookupResource("NullBool")));

                var contentLayout = new StackLayout();
                contentLayout.Margin = new Thickness(10, 0);

                var tapGesture = new TapGestureRecognizer();
                // The row's own BindingContext is the question item, so FindAncestorBindingContext
                // climbs to the first ancestor whose context is a JobApplyViewModel to reach the
                // command.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ReqQuestionCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(JobApplyViewModel))));
                // The "." path passes the bound question item itself as the command parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                contentLayout.GestureRecognizers.Add(tapGesture);

                var headerGrid = new Grid();
                // The star column gives the title all leftover width, and the auto column shrinks
                // to the icon's requested size.
                headerGrid.ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                };
                headerGrid.Margin = new Thickness(0, 5);

                var titleLabel = new Label();
                titleLabel.Style = (Style)LookupResource("AppQTitle");
                titleLabel.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                titleLabel.SetBinding(Label.TextProperty, "Text");
                Grid.SetColumn(titleLabel, 0);
                headerGrid.Children.Add(titleLabel);

                var editIcon = new global::FFImageLoading.Svg.Forms.SvgCachedImage();
                Grid.SetColumn(editIcon, 1);
                editIcon.Source = (ImageSource)new global::FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString(@"resource://PelsaTix.Resources.SVGs.JobApp.pencil.svg");
                editIcon.HeightRequest = 20.0;
                editIcon.WidthRequest = 22.0;
                editIcon.VerticalOptions = LayoutOptions.Start;
                editIcon.HorizontalOptions = LayoutOptions.End;
                headerGrid.Children.Add(editIcon);
                contentLayout.Children.Add(headerGrid);

                var answerLabel = new Label();
                answerLabel.Style = (Style)LookupResource("AppQAnswer");
                answerLabel.SetBinding(Label.TextProperty, "CurrentAnswer");
                answerLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("CurrentAnswer", converter: (IValueConverter)LookupResource("NullBool")));
                contentLayout.Children.Add(answerLabel);

                var noAnswerLabel = new Label();
                noAnswerLabel.Style = (Style)LookupResource("AppQNoAnswer");
                noAnswerLabel.Text = "Not answered";
                // This label and answerLabel bind visibility to the same CurrentAnswer path,
                // through IsNullBool here and NullBool there. Which of the two shows depends on
                // how those converters map that one value.
                noAnswerLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("CurrentAnswer", converter: (IValueConverter)LookupResource("IsNullBool")));
                contentLayout.Children.Add(noAnswerLabel);

                var validationLabel = new Label();
                validationLabel.SetBinding(Label.TextProperty, "Validation");
                validationLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Validation", converter: (IValueConverter)LookupResource("NullBool")));
                validationLabel.Style = (Style)LookupResource("JobAppValidation");
                contentLayout.Children.Add(validationLabel);

                var separator = new BoxView();
                separator.HeightRequest = 2.0;
                separator.BackgroundColor = Color.FromRgba(242, 242, 242, 255);
                separator.HorizontalOptions = LayoutOptions.FillAndExpand;
                contentLayout.Children.Add(separator);

                questionLayout.Children.Add(contentLayout);
                return questionLayout;
            });
        }

        /// <summary>
        /// Page resources win over application resources for the same key. When neither has the
        /// key, null is returned and the callers' casts pass it on, so the element gets a null
        /// Style or a binding with no converter.
        /// </summary>
        object LookupResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // The null-conditional guards the case where there is no current Application.
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
