/*
 * Theme choices; Settings.Theme stores System as "Auto" and the others by name.
 */
namespace PelsaTix.Helpers
{
    public enum TheThemeSetting
    {
        System,
        Light,
        Dark
    }
}
