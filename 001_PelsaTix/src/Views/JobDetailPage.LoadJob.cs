using System;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using AiForms.Layouts;
using com.LanvoTo.JobService;
using PelsaTix.Models;
using PelsaTix.ViewModels;
using MonkeyCache.FileStore;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelsaTix.Views
{
    public partial class JobDetailPage : ContentPage
    {
        async void GetJobShow(string itemId)
        {
            _viewModel.IsBusy = true;
            // A live cache entry skips the network entirely; an expired or absent key falls
            // through to a fetch with up to three attempts.
            if (!Barrel.Current.IsExpired(key: itemId))
            {
                // the cached job isn't expired, load the data.
                try
                {
                    string xml = Barrel.Current.Get<string>(key: itemId);
                    Job jobDetail = null;

                    using (MemoryStream stream = new MemoryStream(new UTF8Encoding().GetBytes(xml)))
                    {
                        var ser = new DataContractSerializer(typeof(Job));
                        jobDetail = (Job)ser.ReadObject(stream);
                    }

                    JobModel = new FullJobItem(jobDetail);

                    // Show available layout
                    Available.IsVisible = true;
                    NotAvailable.IsVisible = false;

                    // white background indicates can view job
                    Backing.BackgroundColor = Color.White;
                } 
                catch
                {
                    // something went wrong in the model creation, destroy the cache item
                    Barrel.Current.Empty(key: itemId);

                    // set layout and view model values to unavailable
                    Available.IsVisible = false;
                    NotAvailable.IsVisible = true;
                    SetTitle(false);
                    _viewModel.IsBusy = false;

                    // grey background indicates can't view job
                    Backing.BackgroundColor = Color.FromHex("EFF1F1");
                    // A cached copy that fails to deserialize is treated as a job that no longer
                    // exists, so any saved copy is removed as well.
                    RemoveOutdatedSavedJob(itemId);
                    return;
                }
            } 
            else
            {
                try
                {
                    // check to see if user is logged in
                    string clientID = "";
                    string encryptedAuthString = "";
                    _viewModel.CheckLoginStatus();

                    if (_viewModel.LoggedIn)
                    {
                        string encryptedClientSessionID = null;
                        string sessionID = Preferences.Get("sessionID", string.Empty);
                        clientID = Preferences.Get("clientID", string.Empty);
                        string authToken = Preferences.Get("authToken", string.Empty);
                        //get sets of random bytes
                        var data = new byte[sessionID.Length];

                        // Random bytes as long as the session ID, base64 upper-cased, act as a
                        // salt; the same salt is appended in clear after the hash so the service
                        // can recompute it.
                        new RNGCryptoServiceProvider().GetBytes(data);
                        var RandomString = Convert.ToBase64String(data).ToUpper();

                        using (SHA256Managed shA256 = new SHA256Managed())
                        {
                            // Header value is base64(SHA-256(sessionID + salt)) followed by the
                            // salt, then ":" and the auth token.
                            encryptedClientSessionID =
                                Convert.ToBase64String(shA256.ComputeHash(Encoding.Default.GetBytes(
                                    String.Concat(sessionID, RandomString)))) + RandomString;
                        }

                        // combine the two strings which will represnt the x-jsauth header
                        encryptedAuthString = String.Format("{0}:{1}", encryptedClientSessionID, authToken);
                    }
                        

                    string result = null;

                    //try 3 times or until we get a result
                    for (int indx = 0; result == null && indx < 3; indx++)
                    {
                        //create a web request to the service
                        HttpWebRequest requestObj = (HttpWebRequest)WebRequest.Create("https://www.vacancies.example/services/JobService.svc/Get?id=" + itemId);
                        // Thirty seconds per attempt, so a dead service can hold the busy
                        // indicator for about ninety seconds.
                        requestObj.Timeout = 30000;

                        // clientID and encryptedAuthString are computed once outside the loop, so
                        // every retry sends the same salted hash.
                        if (_viewModel.LoggedIn)
                        {
                            requestObj.Headers.Add("x-jsclient", clientID);
                            requestObj.Headers.Add("x-jsauth", encryptedAuthString);
                        }

                        //send web request
                        result = await Task.Run(() => SendRequest(requestObj));
                    }

                    Job jobDetail = null;

                    // process the web request result
                    if (!String.IsNullOrEmpty(result))
                    {
                        using (MemoryStream stream = new MemoryStream(new UTF8Encoding().GetBytes(result)))
                        {
                            var ser = new DataContractSerializer(typeof(Job));
                            jobDetail = (Job)ser.ReadObject(stream);

                            // Cached under the JobID from the response, not itemId; the lookup
                            // above only hits when the two match. Entries expire after sixty
                            // minutes.
                            Barrel.Current.Add<string>(key: jobDetail.JobID, result, TimeSpan.FromMinutes(60));
                        }

                        JobModel = new FullJobItem(jobDetail);

                        // Show available layout
                        Available.IsVisible = true;
                        NotAvailable.IsVisible = false;

                        // white background indicates can view job
                        Backing.BackgroundColor = Color.White;

                    }
                    else
                    {
                        // we got no results, set to unavailable view and view model values
                        Available.IsVisible = false;
                        NotAvailable.IsVisible = true;
                        SetTitle(false);
                        _viewModel.IsBusy = false;

                        // grey background indicated job is no longer available
                        Backing.BackgroundColor = Color.FromHex("EFF1F1");
                        // No result here does not remove the saved job, unlike the exception
                        // paths, so a brief outage leaves saved jobs intact.
                        return;
                    }
                } 
                catch (Exception)
                {
                    // something went wrong in the web request
                    Available.IsVisible = false;
                    NotAvailable.IsVisible = true;
                    SetTitle(false);
                    _viewModel.IsBusy = false;

                    // grey background indicates can't view job
                    Backing.BackgroundColor = Color.FromHex("EFF1F1");
                    // Any exception in fetch or parse, including timeouts, removes the saved job.
                    RemoveOutdatedSavedJob(itemId);
                    return;
                }
            }

            // Reached only when JobModel was set by one of the two successful branches; every
            // failure path returns first.
            title.Text = JobModel.Title;
            company.Text = JobModel.Company;

            imgContain.IsVisible = JobModel.ShowImg;
            img.Source = JobModel.Img;
            
            // small patch for issue that htmllabel in versions of ios below 14 do not show bold tags
            // it was also crashing on iOS 11
            // so we will swap out the label in ios versions below 14
            if (Device.RuntimePlatform == "iOS")
            {
                string versionString = Xamarin.Essentials.DeviceInfo.VersionString;
                int indx = versionString.IndexOf(".");
                // With no dot, or a dot at position 0, the major version becomes "0" and the old
                // label is used; a non-numeric prefix makes int.Parse throw.
                string majorVersion = indx > 0 ? versionString.Substring(0, indx) : "0";

                // iOS 14 and later use the HTML label; earlier versions fall back to
                // OldDescription.
                if (int.Parse(majorVersion) > 13)
                {
                    Description.Text = JobModel.Description;
                } 
                else
                {
                    OldDescription.Text = JobModel.Description;
                    OldDescription.IsVisible = true;
                    Description.IsVisible = false;
                }
            }
            else if (Device.RuntimePlatform == "Android")
            {
                // htmllabel doesn't add a new line after certain HTML tags, so we add it explicitly
                string processedHTML = JobModel.Description.Replace("</P>", "</P><br>");
                processedHTML = processedHTML.Replace("</UL>", "</UL><br>");
                Description.Text = processedHTML;
            }

            if (!string.IsNullOrEmpty(JobModel.Location))
            {
                location.Text = JobModel.Location;
            }
            else
            {
                locationCtn.IsVisible = false;
            }


            if (!string.IsNullOrEmpty(JobModel.Salary))
            {
                salary.Text = JobModel.Salary;
            }
            else
            {
                salaryCtn.IsVisible = false;
            }


            if (!string.IsNullOrEmpty(JobModel.JobType))
            {
                jobType.Text = JobModel.JobType;
            }
            else
            {
                jobTypeCtn.IsVisible = false;
            }


            if (!string.IsNullOrEmpty(JobModel.PostedString))
            {
                posted.Text = JobModel.PostedString;
            }
            else
            {
                postedCtn.IsVisible = false;
            }

             // An applied job hides all apply buttons and keeps the green banner; otherwise
             // exactly one of the two apply views is shown.
             if (JobModel.AlreadyApplied)
            { 
                // the user has already applied for this job
                ButtonContain.IsVisible = false;
            }
            else
            {
                // green banner only is shown if we have applied
                greenBanner.IsVisible = false;

                if (JobModel.ExternalApply) 
                {
                    // the job is on an external site, show the external apply view
                    ApplyContain.IsVisible = false;
                    ExternalApplyContain.IsVisible = true;
                } 
                else 
                {
                    //the job can be applied for on this site, show the standard apply view
                    ApplyContain.IsVisible = true;
                    ExternalApplyContain.IsVisible = false;

                    // set the apply buttons command param since can't access from XAML
                    ApplyButton.CommandParameter = title.Text;
                }
            }

            // Cleared only on the success path; each early return clears it itself.
            _viewModel.IsBusy = false;
        }
    }
}
