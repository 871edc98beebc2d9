namespace PelsaTix.Resources.TextResourcing {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class SavedSearches {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal SavedSearches() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("PelsaTix.Resources.TextResourcing.SavedSearches", typeof(SavedSearches).Assembly);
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
        
        internal static string addSavedSearch {
            get {
                return ResourceManager.GetString("addSavedSearch", resourceCulture);
            }
        }
        
        internal static string delete {
            get {
                return ResourceManager.GetString("delete", resourceCulture);
            }
        }
        
        internal static string edit {
            get {
                return ResourceManager.GetString("edit", resourceCulture);
            }
        }
        
        internal static string editSavedSearch {
            get {
                return ResourceManager.GetString("editSavedSearch", resourceCulture);
            }
        }
        
        internal static string emailAlert {
            get {
                return ResourceManager.GetString("emailAlert", resourceCulture);
            }
        }
        
        internal static string industries {
            get {
                return ResourceManager.GetString("industries", resourceCulture);
            }
        }
        
        internal static string jobTitle {
            get {
                return ResourceManager.GetString("jobTitle", resourceCulture);
            }
        }
        
        internal static string jobType {
            get {
                return ResourceManager.GetString("jobType", resourceCulture);
            }
        }
        
        internal static string keywords {
            get {
                return ResourceManager.GetString("keywords", resourceCulture);
            }
        }
        
        internal static string location {
            get {
                return ResourceManager.GetString("location", resourceCulture);
            }
        }
        
        internal static string noJobsFound {
            get {
                return ResourceManager.GetString("noJobsFound", resourceCulture);
            }
        }
        
        internal static string noSavedSearches {
            get {
                return ResourceManager.GetString("noSavedSearches", resourceCulture);
            }
        }
        
        internal static string noSavedSearchesNotifs {
            get {
                return ResourceManager.GetString("noSavedSearchesNotifs", resourceCulture);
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
        
        internal static string savedSearches {
            get {
                return ResourceManager.GetString("savedSearches", resourceCulture);
            }
        }
        
        internal static string saveSearch {
            get {
                return ResourceManager.GetString("saveSearch", resourceCulture);
            }
        }
        
        internal static string searchName {
            get {
                return ResourceManager.GetString("searchName", resourceCulture);
            }
        }
        
        internal static string searchNameReq {
            get {
                return ResourceManager.GetString("searchNameReq", resourceCulture);
            }
        }
        
        internal static string withNotifs {
            get {
                return ResourceManager.GetString("withNotifs", resourceCulture);
            }
        }
    }
}
