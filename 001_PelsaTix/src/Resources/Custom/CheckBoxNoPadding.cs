using Xamarin.Forms;

namespace PelsaTix.Resources.Custom
{
    /// <summary>
    /// A check box with its own content and no padding of its own: a tap toggles IsChecked.
    /// </summary>
    public class CheckBoxNoPadding : ContentView
    {
        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(CheckBoxNoPadding), false, BindingMode.TwoWay);

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public CheckBoxNoPadding()
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) => IsChecked = !IsChecked;
            GestureRecognizers.Add(tap);
        }
    }
}
