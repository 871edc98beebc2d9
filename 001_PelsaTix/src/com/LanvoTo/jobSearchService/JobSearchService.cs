/*
 * Data contracts for the job search service: a query of filter strings plus paging numbers goes
 * out, and a result comes back with the matching page of Jobs, the paging totals in Config and a
 * Query. DataContractSerializer matches each type to the XML by the Name and Namespace in its
 * attribute.
 */
namespace com.lanvoto.jobSearchService
{
    using System.Runtime.Serialization;

    // A search result's job: the JobService.Job contract, read from JobSearchService.svc/Search.
    [DataContract(Name = "Job", Namespace = "http://xml.lanvoto.com/services")]
    public class Job : com.LanvoTo.JobService.Job
    {
    }

    /// <summary>
    /// Every member keeps the default EmitDefaultValue, so unset strings are still written, as nil
    /// elements, and unset ints are written as 0.
    /// </summary>
    [DataContract(Name = "JobSearchQuery", Namespace = "http://xml.lanvoto.com/services")]
    public class JobSearchQuery
    {
        [DataMember] public string Countries { get; set; }
        [DataMember] public string Days { get; set; }
        [DataMember] public string JobType { get; set; }
        [DataMember] public string KeywordQuery { get; set; }
        [DataMember] public string LocationQuery { get; set; }
        [DataMember] public string MarketList { get; set; }
        /// <summary>
        /// A query that never sets PageNumber or PageSize sends 0 for each; the reply's
        /// JobSearchConfig gives PageNumber back with the totals JobCount and PageCount.
        /// </summary>
        [DataMember] public int PageNumber { get; set; }
        [DataMember] public int PageSize { get; set; }
        [DataMember] public int Proximity { get; set; }
        [DataMember] public string RoleQuery { get; set; }
        [DataMember] public string SortOrder { get; set; }
    }

    [DataContract(Name = "JobSearchConfig", Namespace = "http://xml.lanvoto.com/services")]
    public class JobSearchConfig
    {
        [DataMember] public int JobCount { get; set; }
        [DataMember] public int PageCount { get; set; }
        [DataMember] public int PageNumber { get; set; }
    }

    [DataContract(Name = "JobSearchResult", Namespace = "http://xml.lanvoto.com/services")]
    public class JobSearchResult
    {
        [DataMember] public JobSearchConfig Config { get; set; }
        [DataMember] public Job[] Jobs { get; set; }
        [DataMember] public JobSearchQuery Query { get; set; }
    }
}
