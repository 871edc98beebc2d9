using System;
using PelsaTix.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelsaTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ThemePage : ContentPage
    {
        public ThemePage()
        {
            InitializeComponent();

            switch (Settings.Theme)
            {
                case TheThemeSetting.System:
                    RadioButtonSystem.IsChecked = true;
                    break;
                case TheThemeSetting.Light:
                    RadioButtonLight.IsChecked = true;
                    break;
                case TheThemeSetting.Dark:
                    RadioButtonDark.IsChecked = true;
                    break;
            }
        }

        void RadioButton_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            // Unchecking the old choice raises this too; only the newly checked button counts.
            if (!e.Value)
                return;

            Settings.Theme = (TheThemeSetting)Enum.Parse(typeof(TheThemeSetting), (string)((RadioButton)sender).Value);
            TheTheme.SetTheme();
        }
    }
}
