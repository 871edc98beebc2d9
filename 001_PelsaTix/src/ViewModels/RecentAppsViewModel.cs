/*
 * Loads and shows the signed-in user's recent job applications. OnAppearing starts GetAppList on a
 * worker task when logged in. GetAppList builds the salted auth header from the stored session,
 * fetches a serialized AppItem array with up to three tries, and fills AppList newest first. Every
 * change to AppList and the status flags is posted to the main thread, and the final update is
 * posted last so it sees all added items.
 */
using PelsaTix.Models;
using MvvmHelpers;
using MvvmHelpers.Commands;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using com.lanvoto.JobAppService;
using System.IO;
using Xamarin.Essentials;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Linq;
using System.Runtime.Serialization;
using System;
using Xamarin.Forms;

namespace PelsaTix.ViewModels
{
    public class RecentAppsViewModel : ViewModelBase
    {
        ObservableCollection<RecentAppModel> _appList;
        public ObservableCollection<RecentAppModel> AppList
        {
            get => _appList;
            set
            {
                _appList = value;
                OnPropertyChanged("AppList");
            }
        }
        public AsyncCommand SearchCommand { get; }
        
        bool _hasApps;
        public bool HasApps
        {
            get => _hasApps;
            set
            {
                _hasApps = value;
                OnPropertyChanged("HasApps");
            }
        }

        public RecentAppsViewModel()
        {
            SearchCommand = new AsyncCommand(Search);
            // IsBusy starts true and is cleared either in OnAppearing when signed out or at the
            // end of GetAppList; in this class CheckLoginStatus is called only here.
            IsBusy = true;
            CheckLoginStatus();
            AppList = new ObservableCollection<RecentAppModel>();
            Title = "Applications";
        }

        public void OnAppearing()
        {
            if (LoggedIn == true)
            {
                Task.Factory.StartNew(() => GetAppList());
 
            }
            else
            {
                
                IsBusy = false;
                
            }
            base.OnAppearing();
        }

        public void OnDisappearing()
        {
        }

        public async Task Search()
        {
            await Shell.Current.GoToAsync("//Search");
        }

        public async void GetAppList()
        {
            // The clear is posted before any add, so items from an earlier load are removed ahead
            // of the new ones.
            MainThread.BeginInvokeOnMainThread(() => AppList.Clear());

            string sessSalt = null;
            string session = Preferences.Get("sessionID", string.Empty);
            string clientID = Preferences.Get("clientID", string.Empty);
            string authToken = Preferences.Get("authToken", string.Empty);

            //random salt
            byte[] bytes = new byte[session.Length];
            RNGCryptoServiceProvider provider = new RNGCryptoServiceProvider();
            provider.GetBytes(bytes);
            string salt = Convert.ToBase64String(bytes).ToUpper();

            //hashing
            using (var msha256 = new SHA256Managed())
            {
                string concat = session + salt;
                var hash = msha256.ComputeHash(Encoding.Default.GetBytes(concat));
                var hashString = Convert.ToBase64String(hash);
                sessSalt = hashString + salt;
            }

            // Same header scheme as login: the Base64 SHA-256 of session plus a random salt of
            // session-length bytes, with the salt appended, then a colon and the auth token.
            string authHeader = $"{sessSalt}:{authToken}";
            string responseData = null;
            string URL = $"https://www.vacancyhub.example/services/JobAppService.svc/RecentApply";

            try
            {
                
                // Up to three attempts, ending at the first non-null reply.
                for (int i = 0; (responseData == null && i < 3); i++)
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(URL);
                    request.Headers.Add("x-jsclient", clientID);
                    request.Headers.Add("x-jsauth", authHeader);
                    request.Timeout = 30000;
                    
                    responseData = SendRequest(request);
                }
                
                if (!String.IsNullOrEmpty(responseData))
                {
                    AppItem[] jobs;
                    using (var stream = new MemoryStream(new UTF8Encoding().GetBytes(responseData)))
                    {
                        DataContractSerializer serializer = new DataContractSerializer(typeof(AppItem[]));

                        jobs = (AppItem[])serializer.ReadObject(stream);
                       
                    }

                    // Null entries are dropped and the rest sorted by ApplicationDate, newest
                    // first. Each foreach iteration gets its own job variable, so every posted add
                    // wraps the right item.
                    foreach (var job in jobs.ToList().Where(x => x != null).OrderByDescending(x => x.ApplicationDate))
                    {
                        MainThread.BeginInvokeOnMainThread(() => AppList.Add(new RecentAppModel(job)));
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in fetching or parsing is written to the console as an empty line,
                // and the list keeps only what was already posted.
                Console.WriteLine("");
            }

            // Posted after all adds, so the count includes them. HasApps is only ever set to true
            // in this class, and IsBusy is cleared whether or not the fetch succeeded.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                if (AppList.Count > 0)
                {
                    HasApps = true;
                }
                IsBusy = false;
            });
            
        }
    }
}
