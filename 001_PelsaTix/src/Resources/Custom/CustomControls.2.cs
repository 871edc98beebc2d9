/*
 * Declares Xamarin.Forms control subclasses. The editor, entry, search bar, shell and grid types
 * add no behaviour, giving distinct types that renderers or styles can target. BindableToolbarItem
 * adds a bindable IsVisible that puts the item on, or takes it off, its page's toolbar.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace PelsaTix.Resources.Custom {
    public class CustomEditor : Editor {
        public CustomEditor() {

        }
    }
    public class CustomEntryNoPad : Entry {
        public CustomEntryNoPad() {

        }
   }

    public class CustomSearchBar : SearchBar {
        public CustomSearchBar() {

        }
    }

    public class SearchBarBackgroundEffect : RoutingEffect {
        /// <summary>
        /// The string is the resolution group and effect name joined by a dot; a platform effect
        /// must be exported under that same pair, or none is attached.
        /// </summary>
        public SearchBarBackgroundEffect() : base("PelsaTix.SearchBarBackgroundEffect") { }
    }

    public class CustomShell : Shell {
        public CustomShell() {

        }
    }

    public class BindableToolbarItem: ToolbarItem {
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(
            propertyName: "IsVisible",
            returnType: typeof(bool),
            declaringType: typeof(BindableToolbarItem),
            defaultValue: true,
            defaultBindingMode: BindingMode.OneWay,
            validateValue: null,
            propertyChanged: OnIsVisibleChanged,
            propertyChanging: null,
            coerceValue: null,
            defaultValueCreator: null
            );
        public bool IsVisible {
            get {
                return (bool)GetValue(IsVisibleProperty);
            }
            set {
                SetValue(IsVisibleProperty, value);
            }
        }
        static void OnIsVisibleChanged(BindableObject bindable, object oldvalue, object newvalue) {
            var item = bindable as BindableToolbarItem;
            // Changes made before the item has a parent are ignored. The parent must be a
            // ContentPage or the cast throws, and the Contains checks prevent duplicate adds and
            // removals of absent items.
            if (item == null || item.Parent == null) return;
            var parentPage = (ContentPage)item.Parent;
            var toolBarItems = parentPage.ToolbarItems;
            if ((bool)newvalue && !toolBarItems.Contains(item)) {
                // The collection change is queued on the UI thread, so the toolbar updates after
                // this handler returns.
                Device.BeginInvokeOnMainThread(() => {
                    toolBarItems.Add(item);
                });
            }
            else if (!(bool)newvalue && toolBarItems.Contains(item)) {
                Device.BeginInvokeOnMainThread(() => {
                    toolBarItems.Remove(item);
                });
            }
        }
    }
    public class KeyboardView : Xamarin.Forms.Grid
    {
        public KeyboardView()
        {
        }
    }
}
