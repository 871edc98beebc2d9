/*
 * Applies the user's stored theme choice by setting or clearing the app-level theme and writing
 * one of two fixed palettes of colour strings into the application resource dictionary. Both
 * palettes use the same 25 keys. App calls this on start, resume, sleep and system theme changes,
 * and each run overwrites the same entries.
 */
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;

namespace PelsaTix.Helpers
{    
    /// <summary>
    /// Holds no state; every value comes from Preferences and Application.Current on each call.
    /// </summary>
    public class TheTheme
    {
        /// <summary>
        /// Needs Application.Current and its resource dictionary to exist; each key it writes
        /// replaces the entry of the same name.
        /// </summary>
        public static void SetTheme()
        {
            // "Dark" forces dark, "Auto" follows the system, and any other stored value, including
            // "Light", falls through to the light palette. With nothing stored the default is
            // "Auto". For "Auto" the app theme is left unset, so RequestedTheme is the system's and
            // its changes keep arriving.
            if (Preferences.Get("Theme", "Auto") == "Auto")
                Application.Current.UserAppTheme = OSAppTheme.Unspecified;
            // The reset above must come first, because RequestedTheme returns the user theme when
            // one is set, and a theme pinned earlier to Light would hide a dark system setting.
            // For example, stored Auto with the system in dark mode takes this branch, while
            // stored Light with the system dark takes the else branch.
            if (Preferences.Get("Theme", "Auto") == "Dark" || (Preferences.Get("Theme", "Auto") == "Auto" && Application.Current.RequestedTheme == OSAppTheme.Dark))
            {
                // Only an explicit Dark choice pins the app theme; Auto reaches this branch with
                // the theme already cleared.
                if (Preferences.Get("Theme", "Auto") != "Auto")
                    Application.Current.UserAppTheme = OSAppTheme.Dark;
                // Both branches write the same keys, so switching palettes leaves no key holding a
                // value from the other one. Values are stored as strings, not Color objects.
                Application.Current.Resources["ButtonTxt"] = "#FFFFFF";
                Application.Current.Resources["InsightTxt"] = "#A8A8A8";
                Application.Current.Resources["DrawerBackground"] = "#000000";
                // Eight-digit values put alpha first: 80 is about half opacity, over white here
                // and over black in the light palette.
                Application.Current.Resources["PlusCircleColor"] = "#80FFFFFF";
                Application.Current.Resources["SortEntryBackground"] = "#404040";
                Application.Current.Resources["MainBackground"] = "#303030";
                Application.Current.Resources["NeutralGrey"] = "#404040";
                Application.Current.Resources["SeparatorColor"] = "#374375";
                Application.Current.Resources["SearchBackground"] = "#A8A8A8";
                Application.Current.Resources["BorderColor"] = "#303030";
                Application.Current.Resources["SortBackground"] = "#A8A8A8";
                // In the dark palette SortBorder uses a named colour instead of a hex value.
                Application.Current.Resources["SortBorder"] = "Transparent";
                Application.Current.Resources["SortTitle"] = "#ffffff";
                Application.Current.Resources["SortLanguage"] = "#b9b9b9";
                Application.Current.Resources["MainText"] = "#ffffff";
                Application.Current.Resources["PlaceholderText"] = "#303030";
                Application.Current.Resources["BodyText"] = "#b9b9b9";
                Application.Current.Resources["MainHighlight"] = "#4a72bb";
                Application.Current.Resources["LinkRed"] = "#82A3E5";
                Application.Current.Resources["NegativePopup"] = "#FF0000";
                Application.Current.Resources["PositivePopup"] = "#AAdb1b";
                Application.Current.Resources["LightBlue"] = "#404040";
                Application.Current.Resources["LightGray"] = "#2510101";
                Application.Current.Resources["SelectedLangBG"] = "#B0DBEB";
                Application.Current.Resources["LanguageBG"] = "#202020";
            }
            else
            {
                // Any explicit choice other than Dark, such as Light, pins the light theme. Auto
                // lands here when the system is not dark and leaves the theme unset.
                if (Preferences.Get("Theme", "Auto") != "Auto")
                    Application.Current.UserAppTheme = OSAppTheme.Light;
                Application.Current.Resources["ButtonTxt"] = "#303030";
                Application.Current.Resources["InsightTxt"] = "#808080";
                Application.Current.Resources["DrawerBackground"] = "#018CB0";
                Application.Current.Resources["PlusCircleColor"] = "#80000000";
                Application.Current.Resources["SortEntryBackground"] = "#ffffff";
                Application.Current.Resources["MainBackground"] = "#ffffff";
                Application.Current.Resources["NeutralGrey"] = "#f2f2f2";
                Application.Current.Resources["SeparatorColor"] = "#d7def4";
                Application.Current.Resources["SearchBackground"] = "#ffffff";
                Application.Current.Resources["BorderColor"] = "#e6e6e6";
                Application.Current.Resources["SortBackground"] = "#ffffff";
                Application.Current.Resources["SortBorder"] = "#e6e6e6";
                Application.Current.Resources["SortTitle"] = "#1a96ba";
                Application.Current.Resources["SortLanguage"] = "#303030";
                Application.Current.Resources["MainText"] = "#303030";
                Application.Current.Resources["PlaceholderText"] = "#808080";
                Application.Current.Resources["BodyText"] = "#808080";
                Application.Current.Resources["MainHighlight"] = "#039ac2";
                Application.Current.Resources["LinkRed"] = "#c5180a";
                Application.Current.Resources["NegativePopup"] = "#d92222";
                Application.Current.Resources["PositivePopup"] = "#aada4b";
                Application.Current.Resources["LightBlue"] = "#018CB0";
                Application.Current.Resources["LightGray"] = "#adadaf";
                Application.Current.Resources["SelectedLangBG"] = "#C1ECF7";
                Application.Current.Resources["LanguageBG"] = "#E9F8F7";
            }
        }
    }
}
