// Stand-in for the job board's back end: its jobs, lists, help, accounts and everything the services record, loaded from Data/.
using System.Text.Json;

namespace JobBoardServer
{
    public class Account
    {
        public string Email { get; set; }
        public string Password { get; set; }
        public CVItem[] CVs { get; set; }
        public SavedSearchItem[] SavedSearches { get; set; }
    }

    public class Session
    {
        public string ClientID { get; set; }
        public string SessionID { get; set; }
        public string Token { get; set; }
        public string Email { get; set; }
        public string UserID { get; set; }
    }

    public class Application
    {
        public int ApplicationID { get; set; }
        public string Email { get; set; }
        public DateTime Date { get; set; }
        public JobAppFormPost Post { get; set; }
    }

    public class FeedbackRecord
    {
        public string Email { get; set; }
        public AppFeedback Feedback { get; set; }
    }

    public class MailRecord
    {
        public string JobID { get; set; }
        public string Recipient { get; set; }
        public string Email { get; set; }
    }

    public class PushRegistration
    {
        public string DeviceID { get; set; }
        public string Token { get; set; }
        public string PlatformType { get; set; }
        public string PlatformVersion { get; set; }
        public string AppVersion { get; set; }
        public string Email { get; set; }
    }

    public class SavedSearch
    {
        public string Email { get; set; }
        public SavedSearchItem Item { get; set; }
        public int AlertCount { get; set; }
    }

    public class AppSettings
    {
        public string LowestVersion { get; set; }
        public string UnsupportedMessage { get; set; }
        public string LatestVersion { get; set; }
        public string UpdateMessage { get; set; }
        public AppMessage Message { get; set; }
    }

    public class Store
    {
        public List<Job> Jobs { get; } = Load<List<Job>>("jobs.json");
        public ConfigData Lists { get; } = Load<ConfigData>("lists.json");
        public List<FAQTopic> Topics { get; } = Load<List<FAQTopic>>("faq.json");
        public List<Account> Accounts { get; } = Load<List<Account>>("accounts.json");
        public AppSettings Settings { get; } = Load<AppSettings>("app.json");

        // The lowest app version still supported; below it SupportedVersion answers Settings.UnsupportedMessage.
        public string LowestVersion { get => Settings.LowestVersion; set => Settings.LowestVersion = value; }

        public DateTime Started { get; } = DateTime.Now;

        public Dictionary<string, Session> Sessions { get; } = new();
        public List<Application> Applications { get; } = new();
        public List<FeedbackRecord> Feedback { get; } = new();
        public List<MailRecord> MailsSent { get; } = new();
        public Dictionary<string, PushRegistration> PushTokens { get; } = new();
        public List<CVItem> CVs { get; } = new();
        public List<SavedSearch> SavedSearches { get; } = new();

        public Store()
        {
            var forms = Load<Dictionary<string, Question[]>>("forms.json");
            foreach (var j in Jobs)
                j.Questions ??= j.Form == null ? null : forms[j.Form];
            foreach (var a in Accounts)
            {
                foreach (var cv in a.CVs ?? new CVItem[0])
                {
                    cv.Owner = a.Email;
                    CVs.Add(cv);
                }
                foreach (var s in a.SavedSearches ?? new SavedSearchItem[0])
                    SavedSearches.Add(new SavedSearch { Email = a.Email, Item = s, AlertCount = 50 });
            }
        }

        static T Load<T>(string file) =>
            JsonSerializer.Deserialize<T>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", file)));
    }
}
