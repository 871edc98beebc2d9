// Stand-in for the job board's service data contracts: the wire shapes the app reads and writes (namespace http://xml.lanvoto.com/services).
using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace JobBoardServer
{
    static class Ns
    {
        public const string Services = "http://xml.lanvoto.com/services";
    }

    [DataContract(Name = "Job", Namespace = Ns.Services)]
    public class Job
    {
        [DataMember(EmitDefaultValue = false)] public string Account { get; set; }
        [DataMember(EmitDefaultValue = false)] public bool AlreadyApplied { get; set; }
        [DataMember(EmitDefaultValue = false)] public string CompanyName { get; set; }
        [DataMember(EmitDefaultValue = false)] public string Contact { get; set; }
        [DataMember(EmitDefaultValue = false)] public string CountryCode { get; set; }
        [DataMember(EmitDefaultValue = false)] public string Duration { get; set; }
        [DataMember(EmitDefaultValue = false)] public string Email { get; set; }
        [DataMember] public bool ExternalApply { get; set; }
        [DataMember(EmitDefaultValue = false)] public bool IsFeatured { get; set; }
        [DataMember(EmitDefaultValue = false)] public string JobDescription { get; set; }
        [DataMember(EmitDefaultValue = false)] public string JobID { get; set; }
        [DataMember(EmitDefaultValue = false)] public string JobTitle { get; set; }
        [DataMember(EmitDefaultValue = false)] public string JobType { get; set; }
        [DataMember(EmitDefaultValue = false)] public string ListingImage { get; set; }
        [DataMember(EmitDefaultValue = false)] public string Location { get; set; }
        [DataMember(EmitDefaultValue = false)] public string PostedDate { get; set; }
        [DataMember(EmitDefaultValue = false)] public string PrimaryIndustryID { get; set; }
        [DataMember(EmitDefaultValue = false)] public string Reference { get; set; }
        [DataMember(EmitDefaultValue = false)] public string Salary { get; set; }
        [DataMember(EmitDefaultValue = false)] public string SecondaryIndustryID { get; set; }
        [DataMember(EmitDefaultValue = false)] public string StartDate { get; set; }
        [DataMember(EmitDefaultValue = false)] public string Telephone { get; set; }
        [DataMember(EmitDefaultValue = false)] public string TertiaryIndustryID { get; set; }
        [DataMember(EmitDefaultValue = false)] public int VisaRequired { get; set; }

        // Data-file fields, not on the wire.
        public int PostedHoursAgo { get; set; }
        public string ExternalAppForm { get; set; }
        public string Form { get; set; }
        public Question[] Questions { get; set; }

        public Job Copy() => (Job)MemberwiseClone();
    }

    [DataContract(Name = "JobSearchQuery", Namespace = Ns.Services)]
    public class JobSearchQuery
    {
        [DataMember] public string Countries { get; set; }
        [DataMember] public string Days { get; set; }
        [DataMember] public string JobType { get; set; }
        [DataMember] public string KeywordQuery { get; set; }
        [DataMember] public string LocationQuery { get; set; }
        [DataMember] public string MarketList { get; set; }
        [DataMember] public int PageNumber { get; set; }
        [DataMember] public int PageSize { get; set; }
        [DataMember] public int Proximity { get; set; }
        [DataMember] public string RoleQuery { get; set; }
        [DataMember] public string SortOrder { get; set; }

        public JobSearchQuery Copy() => (JobSearchQuery)MemberwiseClone();
    }

    [DataContract(Name = "JobSearchConfig", Namespace = Ns.Services)]
    public class JobSearchConfig
    {
        [DataMember] public int JobCount { get; set; }
        [DataMember] public int PageCount { get; set; }
        [DataMember] public int PageNumber { get; set; }
    }

    [DataContract(Name = "JobSearchResult", Namespace = Ns.Services)]
    public class JobSearchResult
    {
        [DataMember] public JobSearchConfig Config { get; set; }
        [DataMember] public Job[] Jobs { get; set; }
        [DataMember] public JobSearchQuery Query { get; set; }
    }

    [DataContract(Name = "SavedSearchItem", Namespace = Ns.Services)]
    public class SavedSearchItem
    {
        [DataMember] public DateTime CreatedDate { get; set; }
        [DataMember] public int EmailFrequency { get; set; }
        [DataMember] public int Features { get; set; }
        [DataMember] public JobSearchQuery Query { get; set; }
        [DataMember] public string SearchID { get; set; }
        [DataMember] public string SearchName { get; set; }
    }

    [DataContract(Name = "Question", Namespace = Ns.Services)]
    public class Question
    {
        [DataMember(IsRequired = true)] public string Code { get; set; }
        [DataMember] public string CurrentAnswer { get; set; }
        [DataMember(EmitDefaultValue = false)] public OptionList Options { get; set; }
        [DataMember] public bool Required { get; set; }
        [DataMember(IsRequired = true)] public string Text { get; set; }
    }

    [CollectionDataContract(Name = "OptionList", Namespace = Ns.Services, ItemName = "Option")]
    public class OptionList : List<string> { }

    [DataContract(Name = "JobAppForm", Namespace = Ns.Services)]
    public class JobAppForm
    {
        [DataMember] public Question[] Questions { get; set; }
    }

    [DataContract(Name = "JobAppDetail", Namespace = Ns.Services)]
    public class JobAppDetail
    {
        [DataMember] public JobAppForm AppForm { get; set; }
        [DataMember] public bool CanApply { get; set; }
        [DataMember] public string ExternalAppForm { get; set; }
    }

    [DataContract(Name = "JobAppFormPost", Namespace = Ns.Services)]
    public class JobAppFormPost
    {
        [DataMember(EmitDefaultValue = false)] public string JobID { get; set; }
        [DataMember(Order = 1)] public Answer[] Answers { get; set; }
        [DataMember(Order = 2)] public AppCV CV { get; set; }
        [DataMember(Order = 3)] public CoverItem Cover { get; set; }
        [DataMember(EmitDefaultValue = false, Order = 4)] public string Campaign { get; set; }
        [DataMember(EmitDefaultValue = false, Order = 5)] public string CampaignMedium { get; set; }
        [DataMember(EmitDefaultValue = false, Order = 6)] public string CampaignSource { get; set; }
        [DataMember(EmitDefaultValue = false, Order = 7)] public int BrandID { get; set; }
    }

    // JobAppService's CVItem: the CV sent with an application.
    [DataContract(Name = "CVItem", Namespace = Ns.Services)]
    public class AppCV
    {
        [DataMember(EmitDefaultValue = false)] public string Filename { get; set; }
        [DataMember(EmitDefaultValue = false, Order = 1)] public string Base64Content { get; set; }
        [DataMember(EmitDefaultValue = false, Order = 2)] public string CVID { get; set; }
    }

    [DataContract(Name = "CoverItem", Namespace = Ns.Services)]
    public class CoverItem
    {
        [DataMember(EmitDefaultValue = false)] public string Filename { get; set; }
        [DataMember(EmitDefaultValue = false, Order = 1)] public string Base64Content { get; set; }
        [DataMember(EmitDefaultValue = false, Order = 2)] public string CoverID { get; set; }
    }

    [DataContract(Name = "Answer", Namespace = Ns.Services)]
    public class Answer
    {
        [DataMember(IsRequired = true)] public string Code { get; set; }
        [DataMember(IsRequired = true)] public string Text { get; set; }
    }

    [DataContract(Name = "JobAppFormResult", Namespace = Ns.Services)]
    public class JobAppFormResult
    {
        [DataMember] public int ApplicationID { get; set; }
        [DataMember] public bool AppliedSuccess { get; set; }
        [DataMember] public string ResultText { get; set; }
    }

    [DataContract(Name = "AppItem", Namespace = Ns.Services)]
    public class AppItem
    {
        [DataMember(IsRequired = true)] public DateTime ApplicationDate { get; set; }
        [DataMember(IsRequired = true)] public string ApplicationID { get; set; }
        [DataMember(IsRequired = true)] public string JobID { get; set; }
        [DataMember(IsRequired = true)] public string JobLocation { get; set; }
        [DataMember(IsRequired = true)] public string JobTitle { get; set; }
    }

    // CVService's CVItem: a CV kept on the account.
    [DataContract(Name = "CVItem", Namespace = Ns.Services)]
    public class CVItem
    {
        [DataMember(EmitDefaultValue = false)] public string Name { get; set; }
        [DataMember(EmitDefaultValue = false, Order = 1)] public string FileName { get; set; }
        [DataMember(EmitDefaultValue = false, Order = 2)] public bool Searchable { get; set; }
        [DataMember(EmitDefaultValue = false, Order = 3)] public DateTime CVDate { get; set; }
        [DataMember(EmitDefaultValue = false, Order = 4)] public string CVID { get; set; }
        [DataMember(EmitDefaultValue = false, Order = 5)] public string UploadMsg { get; set; }
        [DataMember(EmitDefaultValue = false, Order = 6)] public SearchableInfoItem SearchableInfo { get; set; }

        // Not on the wire: the account and the file's content.
        [JsonIgnore] public string Owner { get; set; }
        [JsonIgnore] public string Base64Content { get; set; }
    }

    [DataContract(Name = "SearchableInfoItem", Namespace = Ns.Services)]
    public class SearchableInfoItem
    {
        [DataMember(EmitDefaultValue = false)] public string SearchableIndustryList { get; set; }
        [DataMember(EmitDefaultValue = false, Order = 1)] public string RecruiterAccess { get; set; }
        [DataMember(EmitDefaultValue = false, Order = 2)] public string CompanyAccess { get; set; }
    }

    [DataContract(Name = "FAQTopic", Namespace = Ns.Services)]
    public class FAQTopic
    {
        [DataMember(EmitDefaultValue = false)] public int TopicID { get; set; }
        [DataMember(EmitDefaultValue = false)] public string TopicTitle { get; set; }

        // Data-file fields: the platform shown to (0 = all; 1 iOS, 2 Android) and the topic's items.
        public int Platform { get; set; }
        public FAQItem[] Items { get; set; }
    }

    [DataContract(Name = "FAQItem", Namespace = Ns.Services)]
    public class FAQItem
    {
        [DataMember(EmitDefaultValue = false)] public string FAQQuestion { get; set; }
        [DataMember(EmitDefaultValue = false, Order = 1)] public string FAQAnswer { get; set; }
    }

    [DataContract(Name = "AppFeedback", Namespace = Ns.Services)]
    public class AppFeedback
    {
        [DataMember(EmitDefaultValue = false)] public int BrandID { get; set; }
        [DataMember(EmitDefaultValue = false)] public string PlatformInfo { get; set; }
        [DataMember(EmitDefaultValue = false)] public string VersionInfo { get; set; }
        [DataMember(EmitDefaultValue = false, Order = 3)] public string AppVersionInfo { get; set; }
        [DataMember(EmitDefaultValue = false, Order = 4)] public string FeedbackDetails { get; set; }
        [DataMember(EmitDefaultValue = false, Order = 5)] public string FeedbackEmail { get; set; }
    }

    [DataContract(Name = "ConfigData", Namespace = Ns.Services)]
    public class ConfigData
    {
        [DataMember(EmitDefaultValue = false)] public Country[] Countries { get; set; }
        [DataMember(EmitDefaultValue = false)] public SalaryCountry[] Salaries { get; set; }
        [DataMember(EmitDefaultValue = false, Order = 2)] public JobType[] JobTypes { get; set; }
        [DataMember(EmitDefaultValue = false, Order = 3)] public Industry[] Industries { get; set; }
    }

    [DataContract(Name = "Country", Namespace = Ns.Services)]
    public class Country
    {
        [DataMember(EmitDefaultValue = false)] public string CountryCode2 { get; set; }
        [DataMember(EmitDefaultValue = false)] public string CountryCode3 { get; set; }
        [DataMember(EmitDefaultValue = false)] public string CountryName { get; set; }
        [DataMember(EmitDefaultValue = false)] public string SiteCountryCode { get; set; }
    }

    [DataContract(Name = "SalaryCountry", Namespace = Ns.Services)]
    public class SalaryCountry
    {
        [DataMember(EmitDefaultValue = false)] public string CurrencyCode { get; set; }
        [DataMember(EmitDefaultValue = false)] public string SiteCountryCode { get; set; }
        [DataMember(EmitDefaultValue = false)] public string SupportedCountries { get; set; }
        [DataMember(EmitDefaultValue = false, Order = 3)] public string CurrencySymbol { get; set; }
        [DataMember(EmitDefaultValue = false, Order = 4)] public string CurrencySymbolEx { get; set; }
        [DataMember(EmitDefaultValue = false, Order = 5)] public Salary[] SalaryItems { get; set; }
    }

    [DataContract(Name = "JobType", Namespace = Ns.Services)]
    public class JobType
    {
        [DataMember(EmitDefaultValue = false)] public string JobTypeCode { get; set; }
        [DataMember(EmitDefaultValue = false, Order = 1)] public string DisplayDescription { get; set; }
        [DataMember(EmitDefaultValue = false, Order = 2)] public Dictionary<string, string> AlternativeNames { get; set; }
    }

    [DataContract(Name = "Industry", Namespace = Ns.Services)]
    public class Industry
    {
        [DataMember(EmitDefaultValue = false)] public string MarketID { get; set; }
        [DataMember(EmitDefaultValue = false, Order = 1)] public string DisplayNameShort { get; set; }
        [DataMember(EmitDefaultValue = false, Order = 2)] public string DisplayNameLong { get; set; }
        [DataMember(EmitDefaultValue = false, Order = 3)] public Dictionary<string, string> AlternativeNames { get; set; }
    }

    [DataContract(Name = "Salary", Namespace = Ns.Services)]
    public class Salary
    {
        [DataMember(EmitDefaultValue = false)] public string SalaryText { get; set; }
        [DataMember(Order = 1)] public bool IsContractBand { get; set; }
        [DataMember(EmitDefaultValue = false, Order = 2)] public string SalaryBand { get; set; }
        [DataMember(Order = 3)] public int MinSalary { get; set; }
        [DataMember(EmitDefaultValue = false, Order = 4)] public int MaxSalary { get; set; }
    }

    [DataContract(Name = "VersionCheck", Namespace = Ns.Services)]
    public class VersionCheck
    {
        [DataMember] public bool IsSupported { get; set; }
        [DataMember(EmitDefaultValue = false)] public string Message { get; set; }
    }

    [DataContract(Name = "AppMessage", Namespace = Ns.Services)]
    public class AppMessage
    {
        [DataMember(EmitDefaultValue = false)] public string Title { get; set; }
        [DataMember(EmitDefaultValue = false, Order = 1)] public string Detail { get; set; }
    }
}
