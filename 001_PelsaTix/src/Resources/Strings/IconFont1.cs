namespace PelsaTix.Resources.Strings
{
    /// <summary>
    /// Glyphs of the IcoMoon-Free icon font used by the search page.
    /// </summary>
    public static class IconFont1
    {
        public const string ArrowUp = "\uea3a";
        public const string ArrowDown = "\uea3e";
    }
}
