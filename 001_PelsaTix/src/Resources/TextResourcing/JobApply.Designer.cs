namespace PelsaTix.Resources.TextResourcing {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class JobApply {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal JobApply() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("PelsaTix.Resources.TextResourcing.JobApply", typeof(JobApply).Assembly);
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
        
        internal static string apply {
            get {
                return ResourceManager.GetString("apply", resourceCulture);
            }
        }
        
        internal static string chooseA {
            get {
                return ResourceManager.GetString("chooseA", resourceCulture);
            }
        }
        
        internal static string cv {
            get {
                return ResourceManager.GetString("cv", resourceCulture);
            }
        }
        
        internal static string nextQ {
            get {
                return ResourceManager.GetString("nextQ", resourceCulture);
            }
        }
        
        internal static string noAnswer {
            get {
                return ResourceManager.GetString("noAnswer", resourceCulture);
            }
        }
        
        internal static string noCvsApply {
            get {
                return ResourceManager.GetString("noCvsApply", resourceCulture);
            }
        }
        
        internal static string noCVSelect {
            get {
                return ResourceManager.GetString("noCVSelect", resourceCulture);
            }
        }
        
        internal static string optionalInformation {
            get {
                return ResourceManager.GetString("optionalInformation", resourceCulture);
            }
        }
        
        internal static string prevQ {
            get {
                return ResourceManager.GetString("prevQ", resourceCulture);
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
        
        internal static string questions {
            get {
                return ResourceManager.GetString("questions", resourceCulture);
            }
        }
        
        internal static string required {
            get {
                return ResourceManager.GetString("required", resourceCulture);
            }
        }
        
        internal static string requiredInformation {
            get {
                return ResourceManager.GetString("requiredInformation", resourceCulture);
            }
        }
        
        internal static string saveAnswers {
            get {
                return ResourceManager.GetString("saveAnswers", resourceCulture);
            }
        }
        
        internal static string saveCV {
            get {
                return ResourceManager.GetString("saveCV", resourceCulture);
            }
        }
        
        internal static string toApplyWith {
            get {
                return ResourceManager.GetString("toApplyWith", resourceCulture);
            }
        }
        
        internal static string uploadCV {
            get {
                return ResourceManager.GetString("uploadCV", resourceCulture);
            }
        }
    }
}
