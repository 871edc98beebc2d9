/*
 * Shows a page with the given message in its label; clicking its button ends the whole process.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelsaTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UnsupportedView : ContentPage
    {
        public UnsupportedView(string msg)
        {
            InitializeComponent();
            Label.Text = msg;
        }
        private void Button_Clicked(object sender, EventArgs e)
        {
            // Exit code 0 terminates the app outright instead of navigating away from the page.
            System.Environment.Exit(0);
        }
    }
}
