using Xamarin.Essentials;

namespace PelsaTix.Helpers
{
    /// <summary>
    /// The user's settings. Theme is kept in Preferences "Theme" as the text TheTheme reads:
    /// "Auto" for System, "Light" or "Dark".
    /// </summary>
    public static class Settings
    {
        public static TheThemeSetting Theme
        {
            get
            {
                switch (Preferences.Get("Theme", "Auto"))
                {
                    case "Light":
                        return TheThemeSetting.Light;
                    case "Dark":
                        return TheThemeSetting.Dark;
                    default:
                        return TheThemeSetting.System;
                }
            }
            set => Preferences.Set("Theme", value == TheThemeSetting.System ? "Auto" : value.ToString());
        }
    }
}
