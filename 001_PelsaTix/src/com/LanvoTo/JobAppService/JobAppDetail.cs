/*
 * Data contracts matched by element name and namespace to the service's JobAppDetail reply:
 * CanApply, an ExternalAppForm string, and an AppForm whose Questions array carries the form's
 * questions.
 */
namespace com.lanvoto.JobAppService
{
    using System.Runtime.Serialization;

    [DataContract(Name = "JobAppDetail", Namespace = "http://xml.lanvoto.com/services")]
    public class JobAppDetail
    {
        [DataMember] public JobAppForm AppForm { get; set; }
        [DataMember] public bool CanApply { get; set; }
        [DataMember] public string ExternalAppForm { get; set; }
    }

    [DataContract(Name = "JobAppForm", Namespace = "http://xml.lanvoto.com/services")]
    public class JobAppForm
    {
        [DataMember] public Question[] Questions { get; set; }
    }
}
