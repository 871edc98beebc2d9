namespace com.lanvoto.JobAppService
{
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3-preview3.21351.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Question", Namespace="http://xml.lanvoto.com/services")]
    public class Question : object
    {
        
        private string CodeField;
        
        private string CurrentAnswerField;
        
        private com.lanvoto.JobAppService.OptionList OptionsField;
        
        private bool RequiredField;
        
        private string TextField;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string Code
        {
            get
            {
                return this.CodeField;
            }
            set
            {
                this.CodeField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string CurrentAnswer
        {
            get
            {
                return this.CurrentAnswerField;
            }
            set
            {
                this.CurrentAnswerField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public com.lanvoto.JobAppService.OptionList Options
        {
            get
            {
                return this.OptionsField;
            }
            set
            {
                this.OptionsField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public bool Required
        {
            get
            {
                return this.RequiredField;
            }
            set
            {
                this.RequiredField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string Text
        {
            get
            {
                return this.TextField;
            }
            set
            {
                this.TextField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3-preview3.21351.2")]
    [System.Runtime.Serialization.CollectionDataContractAttribute(Name="OptionList", Namespace="http://xml.lanvoto.com/services", ItemName="Option")]
    public class OptionList : System.Collections.Generic.List<string>
    {
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3-preview3.21351.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="JobAppFormPost", Namespace="http://xml.lanvoto.com/services")]
    public class JobAppFormPost : object
    {
        
        private string JobIDField;
        
        private com.lanvoto.JobAppService.Answer[] AnswersField;
        
        private com.lanvoto.JobAppService.CVItem CVField;
        
        private com.lanvoto.JobAppService.CoverItem CoverField;
        
        private string CampaignField;
        
        private string CampaignMediumField;
        
        private string CampaignSourceField;
        
        private int BrandIDField;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string JobID
        {
            get
            {
                return this.JobIDField;
            }
            set
            {
                this.JobIDField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public com.lanvoto.JobAppService.Answer[] Answers
        {
            get
            {
                return this.AnswersField;
            }
            set
            {
                this.AnswersField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public com.lanvoto.JobAppService.CVItem CV
        {
            get
            {
                return this.CVField;
            }
            set
            {
                this.CVField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=3)]
        public com.lanvoto.JobAppService.CoverItem Cover
        {
            get
            {
                return this.CoverField;
            }
            set
            {
                this.CoverField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string Campaign
        {
            get
            {
                return this.CampaignField;
            }
            set
            {
                this.CampaignField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
        public string CampaignMedium
        {
            get
            {
                return this.CampaignMediumField;
            }
            set
            {
                this.CampaignMediumField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=6)]
        public string CampaignSource
        {
            get
            {
                return this.CampaignSourceField;
            }
            set
            {
                this.CampaignSourceField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=7)]
        public int BrandID
        {
            get
            {
                return this.BrandIDField;
            }
            set
            {
                this.BrandIDField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3-preview3.21351.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="CVItem", Namespace="http://xml.lanvoto.com/services")]
    public class CVItem : object
    {
        
        private string FilenameField;
        
        private string Base64ContentField;
        
        private string CVIDField;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string Filename
        {
            get
            {
                return this.FilenameField;
            }
            set
            {
                this.FilenameField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string Base64Content
        {
            get
            {
                return this.Base64ContentField;
            }
            set
            {
                this.Base64ContentField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string CVID
        {
            get
            {
                return this.CVIDField;
            }
            set
            {
                this.CVIDField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3-preview3.21351.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="CoverItem", Namespace="http://xml.lanvoto.com/services")]
    public class CoverItem : object
    {
        
        private string FilenameField;
        
        private string Base64ContentField;
        
        private string CoverIDField;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string Filename
        {
            get
            {
                return this.FilenameField;
            }
            set
            {
                this.FilenameField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string Base64Content
        {
            get
            {
                return this.Base64ContentField;
            }
            set
            {
                this.Base64ContentField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string CoverID
        {
            get
            {
                return this.CoverIDField;
            }
            set
            {
                this.CoverIDField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3-preview3.21351.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Answer", Namespace="http://xml.lanvoto.com/services")]
    public class Answer : object
    {
        
        private string CodeField;
        
        private string TextField;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string Code
        {
            get
            {
                return this.CodeField;
            }
            set
            {
                this.CodeField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string Text
        {
            get
            {
                return this.TextField;
            }
            set
            {
                this.TextField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3-preview3.21351.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="JobAppFormResult", Namespace="http://xml.lanvoto.com/services")]
    public class JobAppFormResult : object
    {
        
        private int ApplicationIDField;
        
        private bool AppliedSuccessField;
        
        private string ResultTextField;
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int ApplicationID
        {
            get
            {
                return this.ApplicationIDField;
            }
            set
            {
                this.ApplicationIDField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public bool AppliedSuccess
        {
            get
            {
                return this.AppliedSuccessField;
            }
            set
            {
                this.AppliedSuccessField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string ResultText
        {
            get
            {
                return this.ResultTextField;
            }
            set
            {
                this.ResultTextField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3-preview3.21351.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="AppItem", Namespace="http://xml.lanvoto.com/services")]
    public class AppItem : object
    {
        
        private System.DateTime ApplicationDateField;
        
        private string ApplicationIDField;

        private string JobIDField;
        
        private string JobLocationField;
        
        private string JobTitleField;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public System.DateTime ApplicationDate
        {
            get
            {
                return this.ApplicationDateField;
            }
            set
            {
                this.ApplicationDateField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string ApplicationID
        {
            get
            {
                return this.ApplicationIDField;
            }
            set
            {
                this.ApplicationIDField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string JobID
        {
            get
            {
                return this.JobIDField;
            }
            set
            {
                this.JobIDField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string JobLocation
        {
            get
            {
                return this.JobLocationField;
            }
            set
            {
                this.JobLocationField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string JobTitle
        {
            get
            {
                return this.JobTitleField;
            }
            set
            {
                this.JobTitleField = value;
            }
        }
    }
}

namespace com.lanvoto.CandidateService
{
    
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [System.Runtime.Serialization.DataContractAttribute(Name="CandidateRegistration", Namespace="http://xml.lanvoto.com/services")]
    public class CandidateRegistration : object
    {
        
        private string FirstNameField;
        
        private string LastNameField;
        
        private string EmailField;
        
        private string PasswordField;
        
        private string CountryCode3Field;
        
        private string SourceField;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false)]
        public string FirstName
        {
            get
            {
                return this.FirstNameField;
            }
            set
            {
                this.FirstNameField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false)]
        public string LastName
        {
            get
            {
                return this.LastNameField;
            }
            set
            {
                this.LastNameField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false, Order=2)]
        public string Email
        {
            get
            {
                return this.EmailField;
            }
            set
            {
                this.EmailField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false, Order=3)]
        public string Password
        {
            get
            {
                return this.PasswordField;
            }
            set
            {
                this.PasswordField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false, Order=4)]
        public string CountryCode3
        {
            get
            {
                return this.CountryCode3Field;
            }
            set
            {
                this.CountryCode3Field = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false, Order=5)]
        public string Source
        {
            get
            {
                return this.SourceField;
            }
            set
            {
                this.SourceField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [System.Runtime.Serialization.DataContractAttribute(Name="CandidateRegistrationResult", Namespace="http://xml.lanvoto.com/services")]
    public class CandidateRegistrationResult : object
    {
        
        private string ResultField;
        
        private bool SuccessfulField;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string Result
        {
            get
            {
                return this.ResultField;
            }
            set
            {
                this.ResultField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false)]
        public bool Successful
        {
            get
            {
                return this.SuccessfulField;
            }
            set
            {
                this.SuccessfulField = value;
            }
        }
    }
}
