/*
 * Search page texts: most are read from the Mobile text resources, while the example hints, the
 * option toggles and the retry prompt are fixed English strings.
 */
using PelsaTix.Resources.TextResourcing;

namespace PelsaTix.Resources
{
    /// <summary>
    /// Texts of the search page (HomePage.xaml).
    /// </summary>
    public static partial class AppResources
    {
        /// <summary>
        /// TAB001 and MainPgSearch both give Mobile.search.
        /// </summary>
        public static string TAB001 => Mobile.search;
        public static string Searchbarkeywords => Mobile.keywords;
        public static string MainPgKeywords => "e.g. developer, nurse, sales";
        public static string Searchbarjob => Mobile.jobTitle;
        public static string MainPgJobTitle => "e.g. Project Manager";
        public static string Searchbarloc => Mobile.location;
        public static string MainPgLoc => "Town, city or postcode";
        public static string MainPgSearch => Mobile.search;
        public static string AdvancedSearch1 => "More search options";
        public static string AdvancedSearch2 => "Fewer search options";
        public static string MainPgJobType => "Refine by distance, job type, industry, date and order";
        public static string Clearall => Mobile.clearSearch;
        /// <summary>
        /// Ends with ". " so MainPgNoOrPoorConnectionMess2 can follow it directly as one sentence
        /// pair.
        /// </summary>
        public static string MainPgNoOrPoorConnectionMess1 => Mobile.noInternet + ". ";
        public static string MainPgNoOrPoorConnectionMess2 => "Tap to try again";
        public static string MainPgRecentSearches => Mobile.recentSearches;
        public static string MainPgViewAll => Mobile.viewAll;
    }
}
