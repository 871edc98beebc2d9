namespace PelsaTix.Resources.TextResourcing {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Mobile {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Mobile() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("PelsaTix.Resources.TextResourcing.Mobile", typeof(Mobile).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string activity {
            get {
                return ResourceManager.GetString("activity", resourceCulture);
            }
        }
        
        internal static string addCV {
            get {
                return ResourceManager.GetString("addCV", resourceCulture);
            }
        }
        
        internal static string addCVLanvoTo {
            get {
                return ResourceManager.GetString("addCVLanvoTo", resourceCulture);
            }
        }
        
        internal static string aIndustry {
            get {
                return ResourceManager.GetString("aIndustry", resourceCulture);
            }
        }
        
        internal static string allIndustries {
            get {
                return ResourceManager.GetString("allIndustries", resourceCulture);
            }
        }
        
        internal static string allJobTypes {
            get {
                return ResourceManager.GetString("allJobTypes", resourceCulture);
            }
        }
        
        internal static string alreadyApplied {
            get {
                return ResourceManager.GetString("alreadyApplied", resourceCulture);
            }
        }
        
        internal static string applications {
            get {
                return ResourceManager.GetString("applications", resourceCulture);
            }
        }
        
        internal static string apply {
            get {
                return ResourceManager.GetString("apply", resourceCulture);
            }
        }
        
        internal static string applyExternal {
            get {
                return ResourceManager.GetString("applyExternal", resourceCulture);
            }
        }
        
        internal static string cancel {
            get {
                return ResourceManager.GetString("cancel", resourceCulture);
            }
        }
        
        internal static string clearAppData {
            get {
                return ResourceManager.GetString("clearAppData", resourceCulture);
            }
        }
        
        internal static string clearHistory {
            get {
                return ResourceManager.GetString("clearHistory", resourceCulture);
            }
        }
        
        internal static string clearSearch {
            get {
                return ResourceManager.GetString("clearSearch", resourceCulture);
            }
        }
        
        internal static string cv {
            get {
                return ResourceManager.GetString("cv", resourceCulture);
            }
        }
        
        internal static string cvPlural {
            get {
                return ResourceManager.GetString("cvPlural", resourceCulture);
            }
        }
        
        internal static string dark {
            get {
                return ResourceManager.GetString("dark", resourceCulture);
            }
        }
        
        internal static string daysAgo {
            get {
                return ResourceManager.GetString("daysAgo", resourceCulture);
            }
        }
        
        internal static string delete {
            get {
                return ResourceManager.GetString("delete", resourceCulture);
            }
        }
        
        internal static string deleteCV {
            get {
                return ResourceManager.GetString("deleteCV", resourceCulture);
            }
        }
        
        internal static string editCVs {
            get {
                return ResourceManager.GetString("editCVs", resourceCulture);
            }
        }
        
        internal static string email {
            get {
                return ResourceManager.GetString("email", resourceCulture);
            }
        }
        
        internal static string emailFreq_1 {
            get {
                return ResourceManager.GetString("emailFreq_1", resourceCulture);
            }
        }
        
        internal static string emailFreq_100 {
            get {
                return ResourceManager.GetString("emailFreq_100", resourceCulture);
            }
        }
        
        internal static string emailNotValid {
            get {
                return ResourceManager.GetString("emailNotValid", resourceCulture);
            }
        }
        
        internal static string enterEmail {
            get {
                return ResourceManager.GetString("enterEmail", resourceCulture);
            }
        }
        
        internal static string hello {
            get {
                return ResourceManager.GetString("hello", resourceCulture);
            }
        }
        
        internal static string industries {
            get {
                return ResourceManager.GetString("industries", resourceCulture);
            }
        }
        
        internal static string jobAlerts {
            get {
                return ResourceManager.GetString("jobAlerts", resourceCulture);
            }
        }
        
        internal static string jobDetailsEmailed {
            get {
                return ResourceManager.GetString("jobDetailsEmailed", resourceCulture);
            }
        }
        
        internal static string jobTitle {
            get {
                return ResourceManager.GetString("jobTitle", resourceCulture);
            }
        }
        
        internal static string jobTitleTitle {
            get {
                return ResourceManager.GetString("jobTitleTitle", resourceCulture);
            }
        }
        
        internal static string jobType {
            get {
                return ResourceManager.GetString("jobType", resourceCulture);
            }
        }
        
        internal static string jobtype_b {
            get {
                return ResourceManager.GetString("jobtype_b", resourceCulture);
            }
        }
        
        internal static string jobtype_c {
            get {
                return ResourceManager.GetString("jobtype_c", resourceCulture);
            }
        }
        
        internal static string jobtype_p {
            get {
                return ResourceManager.GetString("jobtype_p", resourceCulture);
            }
        }
        
        internal static string jobtype_s {
            get {
                return ResourceManager.GetString("jobtype_s", resourceCulture);
            }
        }
        
        internal static string jobtype_u {
            get {
                return ResourceManager.GetString("jobtype_u", resourceCulture);
            }
        }
        
        internal static string jobTypeTitle {
            get {
                return ResourceManager.GetString("jobTypeTitle", resourceCulture);
            }
        }
        
        internal static string keywords {
            get {
                return ResourceManager.GetString("keywords", resourceCulture);
            }
        }
        
        internal static string keywordsTitle {
            get {
                return ResourceManager.GetString("keywordsTitle", resourceCulture);
            }
        }
        
        internal static string lastHour {
            get {
                return ResourceManager.GetString("lastHour", resourceCulture);
            }
        }
        
        internal static string light {
            get {
                return ResourceManager.GetString("light", resourceCulture);
            }
        }
        
        internal static string location {
            get {
                return ResourceManager.GetString("location", resourceCulture);
            }
        }
        
        internal static string locationErrorDefault {
            get {
                return ResourceManager.GetString("locationErrorDefault", resourceCulture);
            }
        }
        
        internal static string locationErrorNotEnabled {
            get {
                return ResourceManager.GetString("locationErrorNotEnabled", resourceCulture);
            }
        }
        
        internal static string locationErrorPermission {
            get {
                return ResourceManager.GetString("locationErrorPermission", resourceCulture);
            }
        }
        
        internal static string locationErrorUnsupportedDevice {
            get {
                return ResourceManager.GetString("locationErrorUnsupportedDevice", resourceCulture);
            }
        }
        
        internal static string locationTitle {
            get {
                return ResourceManager.GetString("locationTitle", resourceCulture);
            }
        }
        
        internal static string login {
            get {
                return ResourceManager.GetString("login", resourceCulture);
            }
        }
        
        internal static string loginFail {
            get {
                return ResourceManager.GetString("loginFail", resourceCulture);
            }
        }
        
        internal static string loginTo {
            get {
                return ResourceManager.GetString("loginTo", resourceCulture);
            }
        }
        
        internal static string loginToUse {
            get {
                return ResourceManager.GetString("loginToUse", resourceCulture);
            }
        }
        
        internal static string logout {
            get {
                return ResourceManager.GetString("logout", resourceCulture);
            }
        }
        
        internal static string mile {
            get {
                return ResourceManager.GetString("mile", resourceCulture);
            }
        }
        
        internal static string mileProx {
            get {
                return ResourceManager.GetString("mileProx", resourceCulture);
            }
        }
        
        internal static string miles {
            get {
                return ResourceManager.GetString("miles", resourceCulture);
            }
        }
        
        internal static string milesProx {
            get {
                return ResourceManager.GetString("milesProx", resourceCulture);
            }
        }
        
        internal static string no {
            get {
                return ResourceManager.GetString("no", resourceCulture);
            }
        }
        
        internal static string noAnswer {
            get {
                return ResourceManager.GetString("noAnswer", resourceCulture);
            }
        }
        
        internal static string noCvs {
            get {
                return ResourceManager.GetString("noCvs", resourceCulture);
            }
        }
        
        internal static string noCVSelect {
            get {
                return ResourceManager.GetString("noCVSelect", resourceCulture);
            }
        }
        
        internal static string noCVsTitle {
            get {
                return ResourceManager.GetString("noCVsTitle", resourceCulture);
            }
        }
        
        internal static string noInternet {
            get {
                return ResourceManager.GetString("noInternet", resourceCulture);
            }
        }
        
        internal static string noInternetPopup {
            get {
                return ResourceManager.GetString("noInternetPopup", resourceCulture);
            }
        }
        
        internal static string noJobsFound {
            get {
                return ResourceManager.GetString("noJobsFound", resourceCulture);
            }
        }
        
        internal static string noRecentApps {
            get {
                return ResourceManager.GetString("noRecentApps", resourceCulture);
            }
        }
        
        internal static string noSavedJobs {
            get {
                return ResourceManager.GetString("noSavedJobs", resourceCulture);
            }
        }
        
        internal static string notMadeAnySearches {
            get {
                return ResourceManager.GetString("notMadeAnySearches", resourceCulture);
            }
        }
        
        internal static string oneIndustry {
            get {
                return ResourceManager.GetString("oneIndustry", resourceCulture);
            }
        }
        
        internal static string password {
            get {
                return ResourceManager.GetString("password", resourceCulture);
            }
        }
        
        internal static string posted {
            get {
                return ResourceManager.GetString("posted", resourceCulture);
            }
        }
        
        internal static string posted_0 {
            get {
                return ResourceManager.GetString("posted_0", resourceCulture);
            }
        }
        
        internal static string posted_1 {
            get {
                return ResourceManager.GetString("posted_1", resourceCulture);
            }
        }
        
        internal static string posted_2 {
            get {
                return ResourceManager.GetString("posted_2", resourceCulture);
            }
        }
        
        internal static string posted_3 {
            get {
                return ResourceManager.GetString("posted_3", resourceCulture);
            }
        }
        
        internal static string posted_4 {
            get {
                return ResourceManager.GetString("posted_4", resourceCulture);
            }
        }
        
        internal static string posted_5 {
            get {
                return ResourceManager.GetString("posted_5", resourceCulture);
            }
        }
        
        internal static string posted_6 {
            get {
                return ResourceManager.GetString("posted_6", resourceCulture);
            }
        }
        
        internal static string posted_7 {
            get {
                return ResourceManager.GetString("posted_7", resourceCulture);
            }
        }
        
        internal static string postedCap_1 {
            get {
                return ResourceManager.GetString("postedCap_1", resourceCulture);
            }
        }
        
        internal static string postedCap_2 {
            get {
                return ResourceManager.GetString("postedCap_2", resourceCulture);
            }
        }
        
        internal static string postedCap_3 {
            get {
                return ResourceManager.GetString("postedCap_3", resourceCulture);
            }
        }
        
        internal static string postedCap_4 {
            get {
                return ResourceManager.GetString("postedCap_4", resourceCulture);
            }
        }
        
        internal static string postedCap_5 {
            get {
                return ResourceManager.GetString("postedCap_5", resourceCulture);
            }
        }
        
        internal static string postedCap_6 {
            get {
                return ResourceManager.GetString("postedCap_6", resourceCulture);
            }
        }
        
        internal static string postedCap_7 {
            get {
                return ResourceManager.GetString("postedCap_7", resourceCulture);
            }
        }
        
        internal static string postedFormat {
            get {
                return ResourceManager.GetString("postedFormat", resourceCulture);
            }
        }
        
        internal static string privacyTitle {
            get {
                return ResourceManager.GetString("privacyTitle", resourceCulture);
            }
        }
        
        internal static string privacyTxt1 {
            get {
                return ResourceManager.GetString("privacyTxt1", resourceCulture);
            }
        }
        
        internal static string privacyTxt2 {
            get {
                return ResourceManager.GetString("privacyTxt2", resourceCulture);
            }
        }
        
        internal static string privacyTxt3 {
            get {
                return ResourceManager.GetString("privacyTxt3", resourceCulture);
            }
        }
        
        internal static string privacyTxt4 {
            get {
                return ResourceManager.GetString("privacyTxt4", resourceCulture);
            }
        }
        
        internal static string privacyTxtLink {
            get {
                return ResourceManager.GetString("privacyTxtLink", resourceCulture);
            }
        }
        
        internal static string privacyTxtLink1 {
            get {
                return ResourceManager.GetString("privacyTxtLink1", resourceCulture);
            }
        }
        
        internal static string proxMile {
            get {
                return ResourceManager.GetString("proxMile", resourceCulture);
            }
        }
        
        internal static string proxMiles {
            get {
                return ResourceManager.GetString("proxMiles", resourceCulture);
            }
        }
        
        internal static string questions {
            get {
                return ResourceManager.GetString("questions", resourceCulture);
            }
        }
        
        internal static string recentApps {
            get {
                return ResourceManager.GetString("recentApps", resourceCulture);
            }
        }
        
        internal static string recentSearches {
            get {
                return ResourceManager.GetString("recentSearches", resourceCulture);
            }
        }
        
        internal static string required {
            get {
                return ResourceManager.GetString("required", resourceCulture);
            }
        }
        
        internal static string reset {
            get {
                return ResourceManager.GetString("reset", resourceCulture);
            }
        }
        
        internal static string salary {
            get {
                return ResourceManager.GetString("salary", resourceCulture);
            }
        }
        
        internal static string savedJobs {
            get {
                return ResourceManager.GetString("savedJobs", resourceCulture);
            }
        }
        
        internal static string savedSearches {
            get {
                return ResourceManager.GetString("savedSearches", resourceCulture);
            }
        }
        
        internal static string saveJob {
            get {
                return ResourceManager.GetString("saveJob", resourceCulture);
            }
        }
        
        internal static string saveSearch {
            get {
                return ResourceManager.GetString("saveSearch", resourceCulture);
            }
        }
        
        internal static string search {
            get {
                return ResourceManager.GetString("search", resourceCulture);
            }
        }
        
        internal static string searchHistory {
            get {
                return ResourceManager.GetString("searchHistory", resourceCulture);
            }
        }
        
        internal static string selectACV {
            get {
                return ResourceManager.GetString("selectACV", resourceCulture);
            }
        }
        
        internal static string send {
            get {
                return ResourceManager.GetString("send", resourceCulture);
            }
        }
        
        internal static string signedInAs {
            get {
                return ResourceManager.GetString("signedInAs", resourceCulture);
            }
        }
        
        internal static string someIndustries {
            get {
                return ResourceManager.GetString("someIndustries", resourceCulture);
            }
        }
        
        internal static string sortBy {
            get {
                return ResourceManager.GetString("sortBy", resourceCulture);
            }
        }
        
        internal static string sortByFormat {
            get {
                return ResourceManager.GetString("sortByFormat", resourceCulture);
            }
        }
        
        internal static string SSSorting {
            get {
                return ResourceManager.GetString("SSSorting", resourceCulture);
            }
        }
        
        internal static string system {
            get {
                return ResourceManager.GetString("system", resourceCulture);
            }
        }
        
        internal static string theme {
            get {
                return ResourceManager.GetString("theme", resourceCulture);
            }
        }
        
        internal static string today {
            get {
                return ResourceManager.GetString("today", resourceCulture);
            }
        }
        
        internal static string unlockBySigningIn {
            get {
                return ResourceManager.GetString("unlockBySigningIn", resourceCulture);
            }
        }
        
        internal static string unlockOnApply {
            get {
                return ResourceManager.GetString("unlockOnApply", resourceCulture);
            }
        }
        
        internal static string updateSearch {
            get {
                return ResourceManager.GetString("updateSearch", resourceCulture);
            }
        }
        
        internal static string uploadACV {
            get {
                return ResourceManager.GetString("uploadACV", resourceCulture);
            }
        }
        
        internal static string uploadCV {
            get {
                return ResourceManager.GetString("uploadCV", resourceCulture);
            }
        }
        
        internal static string viewAll {
            get {
                return ResourceManager.GetString("viewAll", resourceCulture);
            }
        }
        
        internal static string yes {
            get {
                return ResourceManager.GetString("yes", resourceCulture);
            }
        }
        
        internal static string yesterday {
            get {
                return ResourceManager.GetString("yesterday", resourceCulture);
            }
        }
    }
}
