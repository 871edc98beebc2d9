namespace com.LanvoTo.MobileAppService {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="AppFeedback", Namespace="http://xml.lanvoto.com/services")]
    public class AppFeedback {
        
        private int BrandIDField;
        
        private string PlatformInfoField;
        
        private string VersionInfoField;
        
        private string AppVersionInfoField;
        
        private string FeedbackDetailsField;
        
        private string FeedbackEmailField;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public int BrandID {
            get {
                return this.BrandIDField;
            }
            set {
                this.BrandIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string PlatformInfo {
            get {
                return this.PlatformInfoField;
            }
            set {
                this.PlatformInfoField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string VersionInfo {
            get {
                return this.VersionInfoField;
            }
            set {
                this.VersionInfoField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string AppVersionInfo {
            get {
                return this.AppVersionInfoField;
            }
            set {
                this.AppVersionInfoField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string FeedbackDetails {
            get {
                return this.FeedbackDetailsField;
            }
            set {
                this.FeedbackDetailsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
        public string FeedbackEmail {
            get {
                return this.FeedbackEmailField;
            }
            set {
                this.FeedbackEmailField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ConfigData", Namespace="http://xml.lanvoto.com/services")]
    public class ConfigData {
        
        private Country[] CountriesField;
        
        private SalaryCountry[] SalariesField;
        
        private JobType[] JobTypesField;
        
        private Industry[] IndustriesField;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public Country[] Countries {
            get {
                return this.CountriesField;
            }
            set {
                this.CountriesField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public SalaryCountry[] Salaries {
            get {
                return this.SalariesField;
            }
            set {
                this.SalariesField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public JobType[] JobTypes {
            get {
                return this.JobTypesField;
            }
            set {
                this.JobTypesField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public Industry[] Industries {
            get {
                return this.IndustriesField;
            }
            set {
                this.IndustriesField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="Country", Namespace="http://xml.lanvoto.com/services")]
    public class Country {
        
        private string CountryCode2Field;
        
        private string CountryCode3Field;
        
        private string CountryNameField;
        
        private string SiteCountryCodeField;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string CountryCode2 {
            get {
                return this.CountryCode2Field;
            }
            set {
                this.CountryCode2Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string CountryCode3 {
            get {
                return this.CountryCode3Field;
            }
            set {
                this.CountryCode3Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string CountryName {
            get {
                return this.CountryNameField;
            }
            set {
                this.CountryNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string SiteCountryCode {
            get {
                return this.SiteCountryCodeField;
            }
            set {
                this.SiteCountryCodeField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="SalaryCountry", Namespace="http://xml.lanvoto.com/services")]
    public class SalaryCountry {
        
        private string CurrencyCodeField;
        
        private string SiteCountryCodeField;
        
        private string SupportedCountriesField;
        
        private string CurrencySymbolField;
        
        private string CurrencySymbolExField;
        
        private Salary[] SalaryItemsField;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string CurrencyCode {
            get {
                return this.CurrencyCodeField;
            }
            set {
                this.CurrencyCodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string SiteCountryCode {
            get {
                return this.SiteCountryCodeField;
            }
            set {
                this.SiteCountryCodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string SupportedCountries {
            get {
                return this.SupportedCountriesField;
            }
            set {
                this.SupportedCountriesField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string CurrencySymbol {
            get {
                return this.CurrencySymbolField;
            }
            set {
                this.CurrencySymbolField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string CurrencySymbolEx {
            get {
                return this.CurrencySymbolExField;
            }
            set {
                this.CurrencySymbolExField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
        public Salary[] SalaryItems {
            get {
                return this.SalaryItemsField;
            }
            set {
                this.SalaryItemsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="JobType", Namespace="http://xml.lanvoto.com/services")]
    public class JobType {
        
        private string JobTypeCodeField;
        
        private string DisplayDescriptionField;
        
        private System.Collections.Generic.Dictionary<string, string> AlternativeNamesField;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string JobTypeCode {
            get {
                return this.JobTypeCodeField;
            }
            set {
                this.JobTypeCodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string DisplayDescription {
            get {
                return this.DisplayDescriptionField;
            }
            set {
                this.DisplayDescriptionField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public System.Collections.Generic.Dictionary<string, string> AlternativeNames {
            get {
                return this.AlternativeNamesField;
            }
            set {
                this.AlternativeNamesField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="Industry", Namespace="http://xml.lanvoto.com/services")]
    public class Industry {
        
        private string MarketIDField;
        
        private string DisplayNameShortField;
        
        private string DisplayNameLongField;
        
        private System.Collections.Generic.Dictionary<string, string> AlternativeNamesField;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string MarketID {
            get {
                return this.MarketIDField;
            }
            set {
                this.MarketIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string DisplayNameShort {
            get {
                return this.DisplayNameShortField;
            }
            set {
                this.DisplayNameShortField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string DisplayNameLong {
            get {
                return this.DisplayNameLongField;
            }
            set {
                this.DisplayNameLongField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public System.Collections.Generic.Dictionary<string, string> AlternativeNames {
            get {
                return this.AlternativeNamesField;
            }
            set {
                this.AlternativeNamesField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="Salary", Namespace="http://xml.lanvoto.com/services")]
    public class Salary {
        
        private string SalaryTextField;
        
        private bool IsContractBandField;
        
        private string SalaryBandField;
        
        private int MinSalaryField;
        
        private int MaxSalaryField;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string SalaryText {
            get {
                return this.SalaryTextField;
            }
            set {
                this.SalaryTextField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public bool IsContractBand {
            get {
                return this.IsContractBandField;
            }
            set {
                this.IsContractBandField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string SalaryBand {
            get {
                return this.SalaryBandField;
            }
            set {
                this.SalaryBandField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=3)]
        public int MinSalary {
            get {
                return this.MinSalaryField;
            }
            set {
                this.MinSalaryField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public int MaxSalary {
            get {
                return this.MaxSalaryField;
            }
            set {
                this.MaxSalaryField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="VersionCheck", Namespace="http://xml.lanvoto.com/services")]
    public class VersionCheck {
        
        private bool IsSupportedField;
        
        private string MessageField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsSupported {
            get {
                return this.IsSupportedField;
            }
            set {
                this.IsSupportedField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string Message {
            get {
                return this.MessageField;
            }
            set {
                this.MessageField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="AppMessage", Namespace="http://xml.lanvoto.com/services")]
    public class AppMessage {
        
        private string TitleField;
        
        private string DetailField;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string Title {
            get {
                return this.TitleField;
            }
            set {
                this.TitleField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string Detail {
            get {
                return this.DetailField;
            }
            set {
                this.DetailField = value;
            }
        }
    }
}
