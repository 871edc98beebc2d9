/*
 * Resets and highlights the app's navigation menus, which live on the `MasterPage` that must be
 * `Application.Current.MainPage`. The parameterless `SetSelectedItem` walks the side menu and the
 * bottom bar and puts every item back into its unselected look. The two overloads call that reset
 * first and then restyle one item, so at most one item per call ends up highlighted. Every item is
 * expected to hold a `StackLayout` as its first child, with an image at index 0 and a `Label` at
 * index 1. The image's `ClassId` holds the base icon source, and the selected icon is that source
 * with "Orange" appended.
 */
using Xamarin.Forms;

namespace PelsaTix.Helpers
{
    public static class Selected
    {
        /// <summary>
        /// Restores every item to its unselected look. The icon source is reassigned from
        /// `ClassId`, which undoes the "Orange" suffix that the overloads may have added.
        /// </summary>
        public static void SetSelectedItem()
        {
            // The hard cast throws `InvalidCastException` if the main page is not a `MasterPage`.
            foreach (View value in ((MasterPage)Application.Current.MainPage).MenuItemsLayout.Children)
            {
                // `as` yields null for a child that is not a `PancakeView`, and the next line
                // would then throw, so the side menu must contain only `PancakeView` items.
                PancakeView view = value as PancakeView;

                view.BackgroundColor = Color.Transparent;
                view.BackgroundGradientColor = Color.Transparent; 
                var tabColour = Color.FromHex("#ee7900");
                // The unselected side item keeps a border in the accent colour, and its label
                // takes the same colour.
                view.BorderColor = tabColour;
                ((view.Children[0] as StackLayout).Children[0] as FFImageLoading.Forms.CachedImage).Source = (view.Children[0] as StackLayout).Children[0].ClassId;
  
                ((view.Children[0] as StackLayout).Children[1] as Label).TextColor = tabColour;

                // Cleared on every side item, so only the item passed to an overload is left with
                // `IsSelected` true.
                view.IsSelected = false;
            }

            foreach (View value in ((MasterPage)Application.Current.MainPage).MenuItemsLayoutBottom.Children)
            {
                // Every bottom-bar child must be a `StackLayout`, for the same reason as in the
                // side menu.
                StackLayout view = value as StackLayout;
                // The unselected bottom item is 45 by 50 with a 20 by 20 icon and a hidden label.
                // `SetSelectedBottomItem` widens the chosen item to 65 and grows its icon to 25.
                view.WidthRequest = 45;
                view.HeightRequest = 50;
                ((view.Children[0] as StackLayout).Children[0] as FFImageLoading.Svg.Forms.SvgCachedImage).WidthRequest = 20;
                ((view.Children[0] as StackLayout).Children[0] as FFImageLoading.Svg.Forms.SvgCachedImage).HeightRequest = 20;
                ((view.Children[0] as StackLayout).Children[0] as FFImageLoading.Svg.Forms.SvgCachedImage).Source = (view.Children[0] as StackLayout).Children[0].ClassId;
                ((view.Children[0] as StackLayout).Children[1] as Label).IsVisible = false;
            }
        }

        /// <summary>
        /// Highlights one side-menu item. Any item with a non-empty `StyleId` first pops the
        /// navigation stack to its root and clears `detailsPage`, whether or not its `StyleId`
        /// matches one of the five cases below.
        /// </summary>
        public static void SetSelectedItem(PancakeView view)
        {
            // The reset runs first, so the highlight below is not undone by it.
            SetSelectedItem();
            if (!string.IsNullOrEmpty(view.StyleId))
            {
                ((MasterPage)Application.Current.MainPage).pageNavigation.PopToRootAsync();
                ((MasterPage)Application.Current.MainPage).detailsPage = null;
            }

            // The five recognised `StyleId`s all get the same highlight: a light background, the
            // "Orange" icon and an accent-coloured label. Any other `StyleId` keeps the reset
            // look.
            if (view.StyleId == "Search")
            {
                view.IsSelected = true;
                view.BackgroundColor = Color.FromHex("#FFF2E6");
                ((view.Children[0] as StackLayout).Children[0] as FFImageLoading.Forms.CachedImage).Source = (view.Children[0] as StackLayout).Children[0].ClassId + "Orange";
         
                ((view.Children[0] as StackLayout).Children[1] as Label).TextColor = Color.FromHex("#ee7900");
            }
            else if (view.StyleId == "CompanyPageMenu")
            {
                view.IsSelected = true;
                view.BackgroundColor = Color.FromHex("#FFF2E6");
                ((view.Children[0] as StackLayout).Children[0] as FFImageLoading.Forms.CachedImage).Source = (view.Children[0] as StackLayout).Children[0].ClassId + "Orange";
   
                ((view.Children[0] as StackLayout).Children[1] as Label).TextColor = Color.FromHex("#ee7900");
            }
            else if (view.StyleId == "JobAlertsMenu")
            {
                view.IsSelected = true;
                view.BackgroundColor = Color.FromHex("#FFF2E6");
                ((view.Children[0] as StackLayout).Children[0] as FFImageLoading.Forms.CachedImage).Source = (view.Children[0] as StackLayout).Children[0].ClassId + "Orange";
           
                ((view.Children[0] as StackLayout).Children[1] as Label).TextColor = Color.FromHex("#ee7900");
            }
            else if (view.StyleId == "Profile")
            {
                view.IsSelected = true;
                ((view.Children[0] as StackLayout).Children[0] as FFImageLoading.Forms.CachedImage).Source = (view.Children[0] as StackLayout).Children[0].ClassId + "Orange";
                view.BackgroundColor = Color.FromHex("#FFF2E6");             
                ((view.Children[0] as StackLayout).Children[1] as Label).TextColor = Color.FromHex("#ee7900");
            }
            else if (view.StyleId == "SignInMenu")
            {
                view.IsSelected = true;
                ((view.Children[0] as StackLayout).Children[0] as FFImageLoading.Forms.CachedImage).Source = (view.Children[0] as StackLayout).Children[0].ClassId + "Orange";
                view.BackgroundColor = Color.FromHex("#FFF2E6");
                ((view.Children[0] as StackLayout).Children[1] as Label).TextColor = Color.FromHex("#ee7900");
            }
        }

        /// <summary>
        /// Highlights one bottom-bar item. Only "HomeBottom" pops the navigation stack to its root.
        /// </summary>
        public static void SetSelectedBottomItem(StackLayout view)
        {
            SetSelectedItem();
            if (view.StyleId == "HomeBottom")
            {
                ((MasterPage)Application.Current.MainPage).pageNavigation.PopToRootAsync();
            }
            // Only the width changes, so the selected item keeps the height of 50 set by the
            // reset. Its label is made visible.
            view.WidthRequest = 65;
                ((view.Children[0] as StackLayout).Children[0] as FFImageLoading.Svg.Forms.SvgCachedImage).WidthRequest = 25;
                ((view.Children[0] as StackLayout).Children[0] as FFImageLoading.Svg.Forms.SvgCachedImage).HeightRequest = 25;
                ((view.Children[0] as StackLayout).Children[0] as FFImageLoading.Svg.Forms.SvgCachedImage).Source = (view.Children[0] as StackLayout).Children[0].ClassId + "Orange";
                ((view.Children[0] as StackLayout).Children[1] as Label).IsVisible = true;
        }
    }
}
