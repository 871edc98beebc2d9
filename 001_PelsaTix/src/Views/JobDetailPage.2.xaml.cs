/*
 * Builds the page's XAML-declared layout when the page is constructed.
 */
using Xamarin.Forms;
using PelsaTix.ViewModels;
using PelsaTix.Services;
using PelsaTix.Resources.Services;
using Xamarin.Essentials;

namespace PelsaTix.Views
{
	public partial class JobDetailPage : ContentPage
	{
        public JobDetailPage()
        {
			// Creates the named XAML elements, which stay null until this call runs.
			InitializeComponent();
		}
    }
}
