namespace PelsaTix.Models
{
    /// <summary>
    /// Hex colour codes used by code-behind (the placeholder logo background).
    /// </summary>
    public static class ColorCode
    {
        public const string Pink100 = "#F8BBD0";
    }
}
