namespace com.LanvoTo.CVService {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="CVItem", Namespace="http://xml.lanvoto.com/services")]
    public class CVItem {
        
        private string NameField;
        
        private string FileNameField;
        
        private bool SearchableField;
        
        private System.DateTime CVDateField;
        
        private string CVIDField;
        
        private string UploadMsgField;
        
        private SearchableInfoItem SearchableInfoField;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string Name {
            get {
                return this.NameField;
            }
            set {
                this.NameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string FileName {
            get {
                return this.FileNameField;
            }
            set {
                this.FileNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public bool Searchable {
            get {
                return this.SearchableField;
            }
            set {
                this.SearchableField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public System.DateTime CVDate {
            get {
                return this.CVDateField;
            }
            set {
                this.CVDateField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string CVID {
            get {
                return this.CVIDField;
            }
            set {
                this.CVIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
        public string UploadMsg {
            get {
                return this.UploadMsgField;
            }
            set {
                this.UploadMsgField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=6)]
        public SearchableInfoItem SearchableInfo {
            get {
                return this.SearchableInfoField;
            }
            set {
                this.SearchableInfoField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="SearchableInfoItem", Namespace="http://xml.lanvoto.com/services")]
    public class SearchableInfoItem {
        
        private string SearchableIndustryListField;
        
        private string RecruiterAccessField;
        
        private string CompanyAccessField;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string SearchableIndustryList {
            get {
                return this.SearchableIndustryListField;
            }
            set {
                this.SearchableIndustryListField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string RecruiterAccess {
            get {
                return this.RecruiterAccessField;
            }
            set {
                this.RecruiterAccessField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string CompanyAccess {
            get {
                return this.CompanyAccessField;
            }
            set {
                this.CompanyAccessField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="CVUpload", Namespace="http://xml.lanvoto.com/services")]
    public class CVUpload {
        
        private string FilenameField;
        
        private string Base64ContentField;
        
        private string RemoteUrlField;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string Filename {
            get {
                return this.FilenameField;
            }
            set {
                this.FilenameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string Base64Content {
            get {
                return this.Base64ContentField;
            }
            set {
                this.Base64ContentField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string RemoteUrl {
            get {
                return this.RemoteUrlField;
            }
            set {
                this.RemoteUrlField = value;
            }
        }
    }
}
