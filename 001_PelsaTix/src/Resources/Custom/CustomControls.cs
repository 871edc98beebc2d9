/*
 * Xamarin.Forms control subclasses used by the app's pages. Most only give a base control a new
 * type, with an empty constructor. The spinners build their child views in the constructor, and
 * the picker and the underlined labels each set one platform or text option.
 * CustomEditorEntryFocus listens on MessagingCenter so a SearchViewModel can remove its focus.
 * StarsControl keeps a bindable Rating and redraws five star labels from it, both when a star
 * label is tapped and when the value comes from a binding.
 */
using System;
using Xamarin.Forms;
using Xamarin.Essentials;
using PelsaTix.Resources.TextResourcing;
using PelsaTix.ViewModels;
using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.Picker;
using iOS = Xamarin.Forms.PlatformConfiguration.iOS;
using UpdateMode = Xamarin.Forms.PlatformConfiguration.iOSSpecific.UpdateMode;

namespace PelsaTix.Resources.Custom
{
    public class SpinnerView : StackLayout
    {
        /// <summary>
        /// Write-only; setting it shows or hides the whole spinner row through IsVisible.
        /// </summary>
        public bool IsVisibleSpinner
        {
            set => IsVisible = value;
        }
        public SpinnerView()
        {
            this.HorizontalOptions = LayoutOptions.Center;
            this.VerticalOptions = LayoutOptions.Center;
            this.Orientation = StackOrientation.Horizontal;
            ActivityIndicator indicator1 = new ActivityIndicator();
            indicator1.IsEnabled = true;
            indicator1.IsRunning = true;
            indicator1.Color = Color.Green;
            ActivityIndicator indicator2 = new ActivityIndicator();
            indicator2.IsEnabled = true;
            indicator2.IsRunning = true;
            indicator2.Color = Color.Red;
            Label lbl = new Label();
            lbl.Text = "...";
            lbl.FontSize = 20;
            lbl.FontAttributes = FontAttributes.Bold;
            lbl.TextColor = Color.FromHex("#002b60");
            // Children appear in the order they are added, so the row reads: green indicator, the
            // bold "..." label, then the red indicator, centered both ways.
            this.Children.Add(indicator1);
            this.Children.Add(lbl);
            this.Children.Add(indicator2);
        }
    }

    public class PlainSpinnerView : StackLayout
    {
        public bool IsVisibleSpinner
        {
            set => IsVisible = value;
        }
        public PlainSpinnerView()
        {
            this.HorizontalOptions = LayoutOptions.Center;
            this.VerticalOptions = LayoutOptions.Center;
            this.Orientation = StackOrientation.Horizontal;
            ActivityIndicator indicator = new ActivityIndicator();
            // The 100-unit top margin pushes the single indicator down inside the centered row.
            indicator.Margin = new Thickness(0, 100, 0, 0);
            indicator.IsEnabled = true;
            indicator.IsRunning = true;
            indicator.Color = Color.FromHex("#002b60");
            this.Children.Add(indicator);
        }
    }

    public class CustomPicker : Picker
    {
        public CustomPicker()
        {
            // On iOS the picker commits its selection only when the user finishes with the wheel,
            // not on each scroll step, so a SelectedIndex binding changes once per pick.
            On<iOS>().SetUpdateMode(UpdateMode.WhenFinished);
        }
    }

    public class UnderlinedLabel : Label
    {
        public UnderlinedLabel()
        {
            // Set in the constructor, so a style or XAML value for TextDecorations applied
            // afterward replaces the underline.
            TextDecorations = Xamarin.Forms.TextDecorations.Underline;
        }
    }

    public class CustomEditLabel : Label
    {
        public CustomEditLabel()
        {

        }
    }

    public class CustomJobsLabel : Label
    {
        public CustomJobsLabel()
        {

        }
    }

    public class CustomEditButton : Button
    {
        public CustomEditButton()
        {

        }
    }

    public class CustomEntry : Entry
    {
        public CustomEntry()
        {

        }
    }

    public class CustomEditorEntry : Editor
    {
        public CustomEditorEntry()
        {

        }
    }

    public class CustomEditorEntryFocus : Editor
    {
        public CustomEditorEntryFocus()
        {
            // Any "unfocusKeywords" message sent by a SearchViewModel makes this editor lose
            // focus; the editor itself is the subscriber key.
            MessagingCenter.Subscribe<SearchViewModel>(this, "unfocusKeywords", sender => Unfocus());
        }
    }

    public class CustomSliderLabel : Label
    {
        public CustomSliderLabel()
        {

        }
    }

    public class CustomSliderLabelUnderlined : Label
    {
        public CustomSliderLabelUnderlined()
        {
            TextDecorations = Xamarin.Forms.TextDecorations.Underline;
        }
    }

    public class CustomEditEntry : Entry
    {
        /// <summary>
        /// Holds a reference to another CustomEditEntry and is null by default; this class only
        /// stores the value.
        /// </summary>
        public static readonly BindableProperty NextEntityProperty = BindableProperty.Create("NextEntity", typeof(CustomEditEntry), typeof(CustomEditEntry));
        public CustomEditEntry NextEntity
        {
            get { return (CustomEditEntry)GetValue(NextEntityProperty); }
            set { SetValue(NextEntityProperty, value); }
        }

        public CustomEditEntry()
        {

        }
    }

    public class CustomSearchEntry : Entry
    {
        public CustomSearchEntry()
        {

        }
    }

    public partial class StarsControl : Grid
    {
        /// <summary>
        /// The two-way default lets a tap on a star write the new rating back to the bound source.
        /// The callback redraws the stars, and Xamarin.Forms runs it only when the stored value
        /// actually changes.
        /// </summary>
        public static BindableProperty RatingProperty = BindableProperty.Create("Rating", typeof(int), typeof(StarsControl), 0,
            BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue) => ((StarsControl)bindable).Stepper((int)newValue));

        public int Rating
        {
            get
            {
                return (int)GetValue(RatingProperty);
            }
            set
            {
                // Star glyphs are also refreshed by the property-changed callback, so values set
                // directly through the bindable property run Stepper too.
                SetValue(RatingProperty, value);
                Stepper(value);
            }
        }

        void Star_Clicked(object sender, EventArgs args)
        {
            // The tapped label's ClassId holds its star number. For example, ClassId "3" gives
            // Rating 3 and fills star1 to star3. A non-numeric ClassId makes int.Parse throw
            // FormatException, and a sender that is not a Label throws InvalidCastException.
            var n = int.Parse(((Label)sender).ClassId);
            Rating = n;
        }

        void Stepper(int i)
        {
            switch (i)
            {
                case 0:
                    this.star1.Text = "\u2606";
                    this.star2.Text = "\u2606";
                    this.star3.Text = "\u2606";
                    this.star4.Text = "\u2606";
                    this.star5.Text = "\u2606";
                    break;
                case 1:
                    this.star1.Text = "\u2605";
                    this.star2.Text = "\u2606";
                    this.star3.Text = "\u2606";
                    this.star4.Text = "\u2606";
                    this.star5.Text = "\u2606";
                    break;
                case 2:
                    this.star1.Text = "\u2605";
                    this.star2.Text = "\u2605";
                    this.star3.Text = "\u2606";
                    this.star4.Text = "\u2606";
                    this.star5.Text = "\u2606";
                    break;
                case 3:
                    this.star1.Text = "\u2605";
                    this.star2.Text = "\u2605";
                    this.star3.Text = "\u2605";
                    this.star4.Text = "\u2606";
                    this.star5.Text = "\u2606";
                    break;
                case 4:
                    this.star1.Text = "\u2605";
                    this.star2.Text = "\u2605";
                    this.star3.Text = "\u2605";
                    this.star4.Text = "\u2605";
                    this.star5.Text = "\u2606";
                    break;
                case 5:
                    this.star1.Text = "\u2605";
                    this.star2.Text = "\u2605";
                    this.star3.Text = "\u2605";
                    this.star4.Text = "\u2605";
                    this.star5.Text = "\u2605";
                    break;
                default:
                    this.star1.Text = "\u2606";
                    this.star2.Text = "\u2606";
                    this.star3.Text = "\u2606";
                    this.star4.Text = "\u2606";
                    this.star5.Text = "\u2606";
                    break;
            }
        }
    }
}
