namespace PelsaTix.Resources.TextResourcing {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Help {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Help() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("PelsaTix.Resources.TextResourcing.Help", typeof(Help).Assembly);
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
        
        internal static string email {
            get {
                return ResourceManager.GetString("email", resourceCulture);
            }
        }
        
        internal static string emptyEmail {
            get {
                return ResourceManager.GetString("emptyEmail", resourceCulture);
            }
        }
        
        internal static string emptyMsg {
            get {
                return ResourceManager.GetString("emptyMsg", resourceCulture);
            }
        }
        
        internal static string faq {
            get {
                return ResourceManager.GetString("faq", resourceCulture);
            }
        }
        
        internal static string feedbackPlaceholder {
            get {
                return ResourceManager.GetString("feedbackPlaceholder", resourceCulture);
            }
        }
        
        internal static string feedbackText {
            get {
                return ResourceManager.GetString("feedbackText", resourceCulture);
            }
        }
        
        internal static string invalidEmail {
            get {
                return ResourceManager.GetString("invalidEmail", resourceCulture);
            }
        }
        
        internal static string reportIssue {
            get {
                return ResourceManager.GetString("reportIssue", resourceCulture);
            }
        }
        
        internal static string reviewApp {
            get {
                return ResourceManager.GetString("reviewApp", resourceCulture);
            }
        }
        
        internal static string send {
            get {
                return ResourceManager.GetString("send", resourceCulture);
            }
        }
        
        internal static string successFeedback {
            get {
                return ResourceManager.GetString("successFeedback", resourceCulture);
            }
        }
    }
}
