/*
 * Data contracts for the saved-search service's replies, reusing the job and job-search contracts
 * as empty subclasses under this namespace. A search result pairs the paging totals in Config with
 * one page of Jobs and a Query. A saved item pairs a Query with its SearchID, SearchName, creation
 * date and two integer settings.
 */
namespace com.lanvoto.SavedSearchService
{
    using System.Runtime.Serialization;

    // A saved search run's job: the JobService.Job contract, read from SavedSearchService.svc/Run.
    [DataContract(Name = "Job", Namespace = "http://xml.lanvoto.com/services")]
    public class Job : com.LanvoTo.JobService.Job
    {
    }

    // The search query and its paging: the JobSearchService contracts, under this service's name.
    [DataContract(Name = "JobSearchQuery", Namespace = "http://xml.lanvoto.com/services")]
    public class JobSearchQuery : com.lanvoto.jobSearchService.JobSearchQuery
    {
    }

    [DataContract(Name = "JobSearchConfig", Namespace = "http://xml.lanvoto.com/services")]
    public class JobSearchConfig : com.lanvoto.jobSearchService.JobSearchConfig
    {
    }

    [DataContract(Name = "JobSearchResult", Namespace = "http://xml.lanvoto.com/services")]
    public class JobSearchResult
    {
        [DataMember] public JobSearchConfig Config { get; set; }
        [DataMember] public Job[] Jobs { get; set; }
        [DataMember] public JobSearchQuery Query { get; set; }
    }

    /// <summary>
    /// Members carry no IsRequired, so an element missing from the reply leaves its default: null
    /// for SearchID, SearchName and Query, and 0 for EmailFrequency and Features.
    /// </summary>
    [DataContract(Name = "SavedSearchItem", Namespace = "http://xml.lanvoto.com/services")]
    public class SavedSearchItem
    {
        [DataMember] public System.DateTime CreatedDate { get; set; }
        [DataMember] public int EmailFrequency { get; set; }
        [DataMember] public int Features { get; set; }
        [DataMember] public JobSearchQuery Query { get; set; }
        [DataMember] public string SearchID { get; set; }
        [DataMember] public string SearchName { get; set; }
    }
}
