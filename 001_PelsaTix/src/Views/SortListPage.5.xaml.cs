using LanvoTo.Api.Models;
using PelsaTix.Models;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace PelsaTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SortListPage : Rg.Plugins.Popup.Pages.PopupPage
	{
		
	}
}
