namespace com.LanvoTo.JobService {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3-preview3.21351.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="Job", Namespace="http://xml.lanvoto.com/services")]
    public class Job {
        
        private string AccountField;
        
        private bool AlreadyAppliedField;
        
        private string CompanyNameField;
        
        private string ContactField;
        
        private string CountryCodeField;
        
        private string DurationField;
        
        private string EmailField;
        
        private bool ExternalApplyField;
        
        private bool IsFeaturedField;
        
        private string JobDescriptionField;
        
        private string JobIDField;
        
        private string JobTitleField;
        
        private string JobTypeField;
        
        private string ListingImageField;
        
        private string LocationField;
        
        private string PostedDateField;
        
        private string PrimaryIndustryIDField;
        
        private string ReferenceField;
        
        private string SalaryField;
        
        private string SecondaryIndustryIDField;
        
        private string StartDateField;
        
        private string TelephoneField;
        
        private string TertiaryIndustryIDField;
        
        private int VisaRequiredField;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string Account {
            get {
                return this.AccountField;
            }
            set {
                this.AccountField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public bool AlreadyApplied {
            get {
                return this.AlreadyAppliedField;
            }
            set {
                this.AlreadyAppliedField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string CompanyName {
            get {
                return this.CompanyNameField;
            }
            set {
                this.CompanyNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string Contact {
            get {
                return this.ContactField;
            }
            set {
                this.ContactField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string CountryCode {
            get {
                return this.CountryCodeField;
            }
            set {
                this.CountryCodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string Duration {
            get {
                return this.DurationField;
            }
            set {
                this.DurationField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string Email {
            get {
                return this.EmailField;
            }
            set {
                this.EmailField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool ExternalApply {
            get {
                return this.ExternalApplyField;
            }
            set {
                this.ExternalApplyField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public bool IsFeatured {
            get {
                return this.IsFeaturedField;
            }
            set {
                this.IsFeaturedField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string JobDescription {
            get {
                return this.JobDescriptionField;
            }
            set {
                this.JobDescriptionField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string JobID {
            get {
                return this.JobIDField;
            }
            set {
                this.JobIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string JobTitle {
            get {
                return this.JobTitleField;
            }
            set {
                this.JobTitleField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string JobType {
            get {
                return this.JobTypeField;
            }
            set {
                this.JobTypeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string ListingImage {
            get {
                return this.ListingImageField;
            }
            set {
                this.ListingImageField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string Location {
            get {
                return this.LocationField;
            }
            set {
                this.LocationField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string PostedDate {
            get {
                return this.PostedDateField;
            }
            set {
                this.PostedDateField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string PrimaryIndustryID {
            get {
                return this.PrimaryIndustryIDField;
            }
            set {
                this.PrimaryIndustryIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string Reference {
            get {
                return this.ReferenceField;
            }
            set {
                this.ReferenceField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string Salary {
            get {
                return this.SalaryField;
            }
            set {
                this.SalaryField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string SecondaryIndustryID {
            get {
                return this.SecondaryIndustryIDField;
            }
            set {
                this.SecondaryIndustryIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string StartDate {
            get {
                return this.StartDateField;
            }
            set {
                this.StartDateField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string Telephone {
            get {
                return this.TelephoneField;
            }
            set {
                this.TelephoneField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string TertiaryIndustryID {
            get {
                return this.TertiaryIndustryIDField;
            }
            set {
                this.TertiaryIndustryIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public int VisaRequired {
            get {
                return this.VisaRequiredField;
            }
            set {
                this.VisaRequiredField = value;
            }
        }
    }
}
