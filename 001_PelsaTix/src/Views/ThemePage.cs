namespace PelsaTix.Views
{
    /// <summary>
    /// The theme choice opened by route "ThemePage": the app settings page with its System, Light
    /// and Dark choice.
    /// </summary>
    public class ThemePage : Setting.SettingPage
    {
    }
}
