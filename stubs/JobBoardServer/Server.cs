// Stand-in for the job board's web services: answers /services/<Name>.svc/<Op> on any host in the app's DataContract XML, from Data/ and the Store.
using System.Globalization;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;

namespace JobBoardServer
{
    public static class Server
    {
        public static async Task Main()
        {
            var app = await StartAsync(Environment.GetEnvironmentVariable("PELSATIX_SERVER_URL") ?? "http://127.0.0.1:5080");
            Console.WriteLine("Job board server on " + string.Join(", ", app.Urls));
            await app.WaitForShutdownAsync();
        }

        public static async Task<WebApplication> StartAsync(string url)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls(url);
            builder.Services.AddSingleton<Store>();
            var app = builder.Build();
            var store = app.Services.GetRequiredService<Store>();
            app.Use((ctx, next) =>
            {
                Console.WriteLine($"{ctx.Request.Method} {ctx.Request.Path}");
                return next(ctx);
            });
            app.Map("/services/{service}.svc/{op}", async ctx =>
            {
                var body = await new StreamReader(ctx.Request.Body).ReadToEndAsync();
                if (!Ops.TryGetValue($"{ctx.Request.RouteValues["service"]}/{ctx.Request.RouteValues["op"]}", out var op))
                {
                    ctx.Response.StatusCode = 404;
                    return;
                }
                object reply;
                try
                {
                    lock (store)
                        reply = op(new Call(store, ctx, body));
                }
                catch (Fail f)
                {
                    ctx.Response.StatusCode = f.Status;
                    return;
                }
                catch (Exception e) when (e is SerializationException || e is System.Xml.XmlException)
                {
                    ctx.Response.StatusCode = 400;
                    return;
                }
                ctx.Response.ContentType = "text/xml; charset=utf-8";
                if (reply != null)
                {
                    var ms = new MemoryStream();
                    new DataContractSerializer(reply.GetType()).WriteObject(ms, reply);
                    await ctx.Response.Body.WriteAsync(ms.ToArray());
                }
            });
            await app.StartAsync();
            return app;
        }

        static readonly Dictionary<string, Func<Call, object>> Ops = new()
        {
            // Sign-in: a session per client id, its proof on each call, the fields in the protocol's encoding.
            ["AuthService/Handshake"] = c =>
            {
                var client = c.Q("a");
                if (client == "") throw new Fail(400);
                var s = new Session { ClientID = client, SessionID = NewId(24) };
                c.S.Sessions[client] = s;
                return s.SessionID;
            },
            ["AuthService/Logon"] = c =>
            {
                if (!c.S.Sessions.TryGetValue(c.Q("a"), out var s) || !Proof(s.SessionID, c.Q("c"))) throw new Fail(401);
                var email = QuickDecrypt(c.Q("b"), s.SessionID.Length);
                var password = QuickDecrypt(c.Q("d"), s.SessionID.Length);
                var account = c.S.Accounts.FirstOrDefault(a => string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase) && a.Password == password) ?? throw new Fail(401);
                s.Email = account.Email;
                s.UserID = c.Q("b");
                s.Token = NewId(32);
                return s.Token;
            },
            ["AuthService/Validate"] = c =>
            {
                var b = c.Q("b");
                var i = b.IndexOf(':');
                return i > 0 && Check(c.S, c.Q("a"), b[..i], b[(i + 1)..]) != null;
            },
            ["AuthService/Logoff"] = c =>
            {
                if (!c.S.Sessions.TryGetValue(c.Q("a"), out var s)) return false;
                if (s.UserID != null && s.UserID != c.Q("b")) throw new Fail(401);
                return c.S.Sessions.Remove(s.ClientID);
            },

            ["MobileAppService/SupportedVersion"] = c =>
            {
                var app = Ver(c.Q("appVersion"));
                var set = c.S.Settings;
                if (app != null && app < Ver(set.LowestVersion)) return new VersionCheck { Message = set.UnsupportedMessage };
                return new VersionCheck { IsSupported = true, Message = app != null && app < Ver(set.LatestVersion) ? set.UpdateMessage : null };
            },
            ["MobileAppService/RegisterPushToken"] = c =>
            {
                if (c.Q("deviceID") == "" || c.Q("pushToken") == "") return false;
                c.S.PushTokens[c.Q("deviceID")] = new PushRegistration
                {
                    DeviceID = c.Q("deviceID"), Token = c.Q("pushToken"), PlatformType = c.Q("platformType"),
                    PlatformVersion = c.Q("platformVersion"), AppVersion = c.Q("appVersion"), Email = c.User
                };
                return true;
            },
            ["MobileAppService/DataLists"] = c => c.S.Lists,
            ["MobileAppService/AppMessage"] = c => string.IsNullOrEmpty(c.S.Settings.Message?.Detail) ? null : c.S.Settings.Message,
            ["MobileAppService/Feedback"] = c => Feedback(c, null),
            ["MobileAppService/AuthFeedback"] = c => Feedback(c, c.Account()),

            ["JobSearchService/Search"] = c => Search(c, c.Read<JobSearchQuery>()),

            ["JobService/Get"] = c => JobOut(c, FindJob(c, c.Q("id")), true),
            ["JobService/Send"] = c => Mail(c, c.Q("recipient"), c.User),
            ["JobService/SendAuth"] = c => Mail(c, c.Account(), c.Account()),

            ["JobAppService/Get"] = c => AppDetail(c, null),
            ["JobAppService/AuthGet"] = c => AppDetail(c, c.Account()),
            ["JobAppService/Apply"] = c => Apply(c, null),
            ["JobAppService/AuthApply"] = c => Apply(c, c.Account()),
            ["JobAppService/RecentApply"] = c =>
            {
                var email = c.Account();
                return c.S.Applications.Where(a => a.Email == email).OrderByDescending(a => a.Date).Select(a =>
                {
                    var job = c.S.Jobs.First(j => j.JobID == a.Post.JobID);
                    return new AppItem { ApplicationDate = a.Date, ApplicationID = a.ApplicationID.ToString(), JobID = job.JobID, JobLocation = job.Location, JobTitle = job.JobTitle };
                }).ToArray();
            },

            ["CVService/List"] = c =>
            {
                var email = c.Account();
                return c.S.CVs.Where(cv => cv.Owner == email).ToArray();
            },
            ["CVService/Delete"] = c =>
            {
                var email = c.Account();
                return c.S.CVs.RemoveAll(cv => cv.Owner == email && cv.CVID == c.Q("id")) > 0;
            },

            ["SavedSearchService/List"] = c =>
            {
                var email = c.Account();
                return c.S.SavedSearches.Where(s => s.Email == email).Select(s => s.Item).ToArray();
            },
            ["SavedSearchService/Get"] = c => Mine(c).Item,
            ["SavedSearchService/Run"] = c =>
            {
                var q = Mine(c).Item.Query.Copy();
                q.PageNumber = int.TryParse(c.Q("num"), out var num) ? num : 1;
                q.PageSize = int.TryParse(c.Q("size"), out var size) ? size : 50;
                return Search(c, q);
            },
            ["SavedSearchService/Add"] = c =>
            {
                var email = c.Account();
                var item = c.Read<SavedSearchItem>();
                if (string.IsNullOrWhiteSpace(item.SearchName) || item.Query == null) throw new Fail(400);
                item.SearchID = NewId(12);
                item.CreatedDate = DateTime.Now;
                c.S.SavedSearches.Add(new SavedSearch { Email = email, Item = item });
                return item.SearchID;
            },
            ["SavedSearchService/Change"] = c =>
            {
                var s = Mine(c);
                s.Item.Query = c.Read<JobSearchQuery>();
                return true;
            },
            ["SavedSearchService/Alert"] = c =>
            {
                var s = Mine(c);
                s.Item.EmailFrequency = bool.TryParse(c.Q("instant"), out var i) && i ? 100 : bool.TryParse(c.Q("daily"), out var d) && d ? 1 : 0;
                s.AlertCount = int.TryParse(c.Q("count"), out var n) ? n : 0;
                return true;
            },
            ["SavedSearchService/Remove"] = c =>
            {
                var email = c.Account();
                return c.S.SavedSearches.RemoveAll(s => s.Email == email && s.Item.SearchID == c.Q("id")) > 0;
            },

            ["CandidateService/RemoveAccount"] = c =>
            {
                var email = c.Account();
                c.S.Accounts.RemoveAll(a => a.Email == email);
                c.S.CVs.RemoveAll(cv => cv.Owner == email);
                c.S.SavedSearches.RemoveAll(s => s.Email == email);
                c.S.Applications.RemoveAll(a => a.Email == email);
                foreach (var s in c.S.Sessions.Values.Where(s => s.Email == email))
                    s.Token = null;
                return true;
            },

            ["FAQService/List"] = c => Topics(c).ToArray(),
            ["FAQService/Get"] = c => (Topics(c).FirstOrDefault(t => t.TopicID.ToString() == c.Q("topic")) ?? throw new Fail(404)).Items ?? new FAQItem[0],
        };

        static Session Check(Store store, string client, string proof, string token)
        {
            return client != null && store.Sessions.TryGetValue(client, out var s) && s.Token != null && s.Token == token && Proof(s.SessionID, proof) ? s : null;
        }

        // The session proof: Base64(SHA-256(session id + salt)) followed by the salt.
        static bool Proof(string sessionId, string proof)
        {
            return proof.Length >= 44 && Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(sessionId + proof[44..]))) == proof[..44];
        }

        // The inverse of the app's QuickEncrypt: hex to bytes, then its four passes undone in reverse order.
        static string QuickDecrypt(string hex, int key)
        {
            if (hex.Length % 2 != 0 || !hex.All(Uri.IsHexDigit)) throw new Fail(400);
            var b = Convert.FromHexString(hex);
            int n = b.Length, A = 11 + key % 233, B = 7 + key % 239, C = 5 + key % 241, M = 3 + key % 251;
            for (int i = 0; i <= n - 3; i++) b[i] = (byte)(b[i] ^ b[i + 2] ^ M * b[i + 1]);
            for (int i = n - 1; i >= 2; i--) b[i] = (byte)(b[i] ^ b[i - 2] ^ C * b[i - 1]);
            for (int i = 0; i <= n - 2; i++) b[i] = (byte)(b[i] ^ b[i + 1] ^ B * b[i + 1]);
            for (int i = n - 1; i >= 1; i--) b[i] = (byte)(b[i] ^ b[i - 1] ^ A * b[i - 1]);
            return Encoding.ASCII.GetString(b);
        }

        static string NewId(int length)
        {
            return RandomNumberGenerator.GetString("ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789", length);
        }

        static Version Ver(string text)
        {
            return Version.TryParse(text, out var v) ? new Version(v.Major, v.Minor, Math.Max(v.Build, 0), Math.Max(v.Revision, 0)) : null;
        }

        static Job FindJob(Call c, string id)
        {
            return c.S.Jobs.FirstOrDefault(j => j.JobID == id) ?? throw new Fail(404);
        }

        static bool Applied(Call c, string email, string jobId)
        {
            return email != null && c.S.Applications.Any(a => a.Email == email && a.Post.JobID == jobId);
        }

        static Job JobOut(Call c, Job job, bool full)
        {
            var j = job.Copy();
            j.PostedDate = c.S.Started.AddHours(-job.PostedHoursAgo).ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            j.AlreadyApplied = Applied(c, c.User, job.JobID);
            if (!full) j.JobDescription = null;
            return j;
        }

        static JobSearchResult Search(Call c, JobSearchQuery q)
        {
            var split = StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries;
            var words = (q.KeywordQuery ?? "").Split(' ', split);
            var role = (q.RoleQuery ?? "").Split(' ', split);
            // Codes of countries the board does not serve (such as an invariant region's) filter nothing.
            var countries = (q.Countries ?? "").Split('|', split).Where(k => c.S.Lists.Countries.Any(n => string.Equals(n.CountryCode3, k, StringComparison.OrdinalIgnoreCase))).ToArray();
            var markets = (q.MarketList ?? "").Split('|', split);
            var types = (q.JobType ?? "").Split('|', split).Where(t => t != "0").ToArray();
            var location = (q.LocationQuery ?? "").Trim();
            int.TryParse(q.Days, out var days);
            bool Has(string text, string word) => text != null && text.Contains(word, StringComparison.OrdinalIgnoreCase);
            var found = c.S.Jobs.Where(j =>
                words.All(w => Has(j.JobTitle, w) || Has(j.JobDescription, w) || Has(j.CompanyName, w))
                && role.All(w => Has(j.JobTitle, w))
                && (location == "" || Has(j.Location, location))
                && (countries.Length == 0 || countries.Contains(j.CountryCode, StringComparer.OrdinalIgnoreCase))
                && (markets.Length == 0 || markets.Any(m => m == j.PrimaryIndustryID || m == j.SecondaryIndustryID || m == j.TertiaryIndustryID))
                && (types.Length == 0 || types.Contains(j.JobType, StringComparer.OrdinalIgnoreCase))
                && (days <= 0 || j.PostedHoursAgo <= days * 24));
            // Latest: newest first; otherwise best match: most search words in the title, featured, then newest.
            var sorted = q.SortOrder == "EXPLORER_DATE_DESC" ? found.OrderBy(j => j.PostedHoursAgo)
                : found.OrderByDescending(j => words.Concat(role).Count(w => Has(j.JobTitle, w))).ThenByDescending(j => j.IsFeatured).ThenBy(j => j.PostedHoursAgo);
            var all = sorted.ToList();
            q.PageSize = q.PageSize > 0 ? q.PageSize : 50;
            q.PageNumber = Math.Max(q.PageNumber, 1);
            return new JobSearchResult
            {
                Config = new JobSearchConfig { JobCount = all.Count, PageCount = (all.Count + q.PageSize - 1) / q.PageSize, PageNumber = q.PageNumber },
                Jobs = all.Skip((q.PageNumber - 1) * q.PageSize).Take(q.PageSize).Select(j => JobOut(c, j, false)).ToArray(),
                Query = q
            };
        }

        static bool Mail(Call c, string recipient, string email)
        {
            var job = FindJob(c, c.Q("id"));
            if (!recipient.Contains('@')) throw new Fail(400);
            c.S.MailsSent.Add(new MailRecord { JobID = job.JobID, Recipient = recipient, Email = email });
            return true;
        }

        static bool Feedback(Call c, string email)
        {
            var item = c.Read<AppFeedback>();
            if (string.IsNullOrWhiteSpace(item.FeedbackDetails)) throw new Fail(400);
            c.S.Feedback.Add(new FeedbackRecord { Email = email, Feedback = item });
            return true;
        }

        // The apply form; signed in, each question carries the account's last answer to it.
        static JobAppDetail AppDetail(Call c, string email)
        {
            var job = FindJob(c, c.Q("id"));
            var answers = c.S.Applications.Where(a => email != null && a.Email == email).OrderBy(a => a.Date).SelectMany(a => a.Post.Answers ?? new Answer[0]).ToList();
            var questions = (job.Questions ?? new Question[0]).Select(q => new Question
            {
                Code = q.Code, Text = q.Text, Options = q.Options, Required = q.Required,
                CurrentAnswer = answers.LastOrDefault(a => a.Code == q.Code)?.Text
            });
            return new JobAppDetail { AppForm = new JobAppForm { Questions = questions.ToArray() }, CanApply = !job.ExternalApply || job.ExternalAppForm != null, ExternalAppForm = job.ExternalAppForm };
        }

        static JobAppFormResult Apply(Call c, string email)
        {
            var post = c.Read<JobAppFormPost>();
            var job = c.S.Jobs.FirstOrDefault(j => j.JobID == post.JobID);
            var answers = post.Answers ?? new Answer[0];
            var cv = post.CV ?? new AppCV();
            var kept = c.S.CVs.FirstOrDefault(x => email != null && x.Owner == email && x.CVID == cv.CVID);
            string error = job == null ? "This job is no longer advertised"
                : job.ExternalApply ? "This job takes applications on the employer's site"
                : Applied(c, email, job.JobID) ? "You have already applied for this job"
                : !string.IsNullOrEmpty(cv.CVID) ? (kept == null ? "The CV chosen is not on this account" : null)
                : string.IsNullOrEmpty(cv.Filename) || string.IsNullOrEmpty(cv.Base64Content) ? "A CV is needed" : null;
            foreach (var q in job?.Questions ?? new Question[0])
            {
                var a = answers.FirstOrDefault(x => x.Code == q.Code)?.Text;
                if (q.Required && string.IsNullOrWhiteSpace(a)) error ??= $"An answer is needed to: {q.Text}";
                else if (!string.IsNullOrEmpty(a) && q.Options?.Count > 0 && !q.Options.Contains(a)) error ??= $"Not an option for: {q.Text}";
            }
            if (error != null) return new JobAppFormResult { ResultText = error };
            if (email != null && kept == null)
                c.S.CVs.Add(new CVItem
                {
                    Owner = email, Name = Path.GetFileNameWithoutExtension(cv.Filename), FileName = cv.Filename, CVDate = DateTime.Now,
                    CVID = NewId(12), UploadMsg = "Uploaded with an application", Base64Content = cv.Base64Content
                });
            var app = new Application { ApplicationID = c.S.Applications.Count + 1, Email = email, Date = DateTime.Now, Post = post };
            c.S.Applications.Add(app);
            return new JobAppFormResult { ApplicationID = app.ApplicationID, AppliedSuccess = true, ResultText = "Application sent" };
        }

        static SavedSearch Mine(Call c)
        {
            var email = c.Account();
            return c.S.SavedSearches.FirstOrDefault(s => s.Email == email && s.Item.SearchID == c.Q("id")) ?? throw new Fail(404);
        }

        static IEnumerable<FAQTopic> Topics(Call c)
        {
            return c.S.Topics.Where(t => t.Platform == 0 || t.Platform.ToString() == c.Q("platformType"));
        }

        class Fail : Exception
        {
            public readonly int Status;
            public Fail(int status) { Status = status; }
        }

        // One request: its query, body and the account its x-jsclient / x-jsauth headers prove, if any.
        class Call
        {
            public readonly Store S;
            readonly HttpContext ctx;
            readonly string body;

            public Call(Store store, HttpContext context, string requestBody)
            {
                S = store;
                ctx = context;
                body = requestBody;
            }

            public string Q(string name) => ctx.Request.Query[name].ToString();

            public T Read<T>()
            {
                using var ms = new MemoryStream(Encoding.UTF8.GetBytes(body));
                return (T)new DataContractSerializer(typeof(T)).ReadObject(ms);
            }

            public string User
            {
                get
                {
                    var auth = ctx.Request.Headers["x-jsauth"].ToString();
                    var i = auth.IndexOf(':');
                    return i < 0 ? null : Check(S, ctx.Request.Headers["x-jsclient"].ToString(), auth[..i], auth[(i + 1)..])?.Email;
                }
            }

            public string Account() => User ?? throw new Fail(401);
        }
    }
}
