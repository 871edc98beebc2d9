/*
 * Loads this page's XAML markup at runtime, then stores the named CollectionView in the field that
 * code uses to reach it.
 */
namespace PelsaTix.Views
{
	using PelsaTix.ViewModels;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;
	public partial class SavedSearchJobListPage : ContentPage
	{
		private void __InitComponentRuntime ()
		{
			global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::PelsaTix.Views.SavedSearchJobListPage));
			// Runs after LoadFromXaml, because the named element exists only once the markup has
			// been loaded.
			ItemsListView = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.CollectionView>((global::Xamarin.Forms.Element)this, "ItemsListView");
		}
	}
}
