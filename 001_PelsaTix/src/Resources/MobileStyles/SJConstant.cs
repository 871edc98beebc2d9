namespace PelsaTix.Resources.MobileStyles
{
    public static class SJConstant
    {
        // The privacy note of the saved-search pages, from the SavedSearches text resources.
        public static string PrivacyPolicyDescriptiveTxt = string.Join(" ", TextResourcing.SavedSearches.privacyTxt1,
            TextResourcing.SavedSearches.privacyTxt2, TextResourcing.SavedSearches.privacyTxt3);
    }
}
