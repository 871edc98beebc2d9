/*
 * Shows one job's details on a page whose header is a custom Shell title view, with an optional
 * email icon that asks the view model to share the job. The constructor builds the view model and
 * the title view. LoadItemId then gets the job from the view model and fills the labels and logo.
 * It also chooses whether the available or the not-available section is shown. For jobs not opened
 * from the saved list, it adds the id to the cached "AppliedJobs" list. OnAppearing listens for
 * "JobApply" messages to swap the apply buttons for a banner, the save and unsave handlers pass
 * JobModel to the view model, and RemoveOutdatedSavedJob rewrites the cached saved-jobs list
 * without a given id.
 */
using Newtonsoft.Json;
using PelsaTix.Models;
using PelsaTix.ViewModels;
using System;
using System.Collections.Generic;
using FFImageLoading.Svg.Forms;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json.Linq;
using System.Text;
using System.IO;
using System.Net;
using MonkeyCache.FileStore;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace PelsaTix.Views
{
    public partial class JobDetailPage : ContentPage
    {
        /// <summary>
        /// Created in the constructor and also set as the BindingContext, so bindings and
        /// code-behind work on the same instance.
        /// </summary>
        JobDetailViewModel _viewModel;

        private FullJobItem _jobModel;

        /// <summary>
        /// Raises change notification so bindings see a newly loaded job; the "JobApply" false
        /// branch and the save handlers read it, so LoadItemId must have set it first.
        /// </summary>
        public FullJobItem JobModel
        {
            get => _jobModel;
            set
            {
                _jobModel = value;
                OnPropertyChanged("JobModel");
            }
        }

        /// <summary>
        /// When false, LoadItemId subscribes to "Candidate_has_applied" and adds the job id to the
        /// cached "AppliedJobs" list; when true it does neither.
        /// </summary>
        public bool IsSavedJob;
        /// <summary>
        /// Within this class only the "Candidate_has_applied" handler writes to this list.
        /// </summary>
        List<string> appliedIds = new List<string>();
        public JobDetailPage(string JobId, bool isSavedJobs)
        {
            InitializeComponent();
            this.IsSavedJob = isSavedJobs;
            BindingContext = _viewModel = new JobDetailViewModel(JobId, isSavedJobs);
            SetTitle(true);
            GetJobShow(JobId);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _viewModel.OnAppearing();

            // Unsubscribing before subscribing keeps a single handler when the page appears
            // several times; without it each return to the page would add another callback that
            // runs for every message.
            MessagingCenter.Unsubscribe<object, bool>(this, "JobApply");

            MessagingCenter.Subscribe<object, bool>(this, "JobApply", (obj, s) =>
            {
                if (s == true) // if true means  the job applied was successful then button should be invisible
                {

                    this.ButtonContain.IsVisible = false;
                    this.greenBanner.IsVisible = true;
                }
                else  // if false means the job application wasn't successful then it doesn't matter just return back the button
                {
                    this.greenBanner.IsVisible = false;
                    // Only the button that matches how the job is applied to stays visible:
                    // ExternalApply hides the in-app button, otherwise the external button is
                    // hidden and the in-app button gets the job title as its command parameter.
                    if (JobModel.ExternalApply == true)
                    {
                        this.ApplyButton.IsVisible = false;
                    } else
                    {
                        this.ExternalButton.IsVisible = false;
                        this.ApplyButton.CommandParameter = title.Text;
                    }
                }
            });
        }

        public async void LoadItemId(string itemId)
        {
            // An id of "-1" shows only the not-available section and never queries the view model.
            if (string.Equals(itemId, "-1"))
            {
                this.NotAvailable.IsVisible = true;
                this.Available.IsVisible = false;
            }
            else
            {
                if (this.IsSavedJob == false)
                {
                    //Remove the Candidate has applied for this job
                    MessagingCenter.Unsubscribe<object, string>(this, "Candidate_has_applied");
                    // Remove then Add moves s to the end instead of duplicating it: with ["a","b"]
                    // and s = "a" the list becomes ["b","a"], while a new id is simply appended.
                    MessagingCenter.Subscribe<object, string>(this, "Candidate_has_applied", (obj, s) =>
                    {
                        if (appliedIds.Count > 0)
                        {
                            appliedIds.Remove(s);
                            appliedIds.Add(s);
                        } // Removing the old and put it back on saved job
                        else
                        {
                            appliedIds.Add(s);
                        }
                    });
                }

                // A null result switches to the not-available section, the same as an id of "-1".
                var returnedItem = _viewModel.LoadItem(itemId);
                if (returnedItem != null)
                {
                    JobModel = returnedItem;
                    if (this.IsSavedJob == false)
                    {
                        string jobID = JobModel.Id;
                        // The cache holds a List<string>; the first id creates it, and later ids
                        // are read, appended and written back, so an id loaded twice appears
                        // twice.
                        if (Barrel.Current.Exists(key: "AppliedJobs") == false)
                        {
                            List<string> applied = new List<string>();
                            applied.Add(jobID);

                            Barrel.Current.Add(key: "AppliedJobs", data: applied, expireIn: TimeSpan.FromDays(0));
                        }
                        else
                        {
                            var getApplied = Barrel.Current.Get<List<string>>(key: "AppliedJobs");
                            getApplied.Add(jobID);
                            Barrel.Current.Add(key: "AppliedJobs", data: getApplied, expireIn: TimeSpan.FromDays(0));
                        }
                    }

                    this.title.Text = returnedItem.Title;
                    this.company.Text = returnedItem.Company;
                    this.location.Text = returnedItem.Location;
                    // Each optional detail row hides its container when its text is empty or
                    // whitespace, so blank rows take no space.
                    if (string.IsNullOrWhiteSpace(this.location.Text))
                    {
                        this.locationCtn.IsVisible = false;
                    }
                    // A missing or whitespace salary is shown as "Competitive".
                    this.salary.Text = (!string.IsNullOrWhiteSpace(returnedItem.Salary)) ? returnedItem.Salary : "Competitive";
                    if (string.IsNullOrWhiteSpace(this.salary.Text))
                    {
                        this.salaryCtn.IsVisible = false;
                    }
                    this.jobType.Text = returnedItem.JobType;
                    if (string.IsNullOrWhiteSpace(this.jobType.Text))
                    {
                        this.jobTypeCtn.IsVisible = false;
                    }
                    this.posted.Text = returnedItem.PostedString;
                    if (returnedItem.Img != null)
                    {
                        this.img.Source = returnedItem.Img.ToString();
                        // A remote image path that points at the placeholder logo is replaced by
                        // the bundled "NoLogo.png" with the pink background, the same as a missing
                        // Img.
                        if (this.img.Source.ToString().Contains("NoLogo.png"))
                        {
                            this.img.Source = "NoLogo.png";
                            this.imgContain.BackgroundColor = Color.FromHex(ColorCode.Pink100);
                        }
                    }
                    else
                    {
                        this.img.Source = "NoLogo.png";
                        this.imgContain.BackgroundColor = Color.FromHex(ColorCode.Pink100);
                    }

                    this.Available.IsVisible = true;
                    this.NotAvailable.IsVisible = false;
                }
                else
                {
                    this.Available.IsVisible = false;
                    this.NotAvailable.IsVisible = true;
                }
            }
        }

        /// <summary>
        /// Builds a three-column header: "Job Details" sits in the first Auto column, and the Star
        /// middle column takes the leftover width, which pushes the email icon in the third column
        /// to the right edge; with withEmail false the third column stays empty.
        /// </summary>
        public void SetTitle(bool withEmail)
        {
            Shell.SetTitleView(this, null);
            Grid grid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Auto) },
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Auto) }
                }
            };

            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                grid.HeightRequest = 44;
                grid.VerticalOptions = LayoutOptions.Center;
            }
            grid.Children.Add(new Label
            {
                Text = "Job Details",
                Style = (Style)Application.Current.Resources["HeaderTitle"],
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center

            }, 0, 0);

            StackLayout emailContain = new StackLayout
            {
                Spacing = 0,
                Padding = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };

            var emailTap = new TapGestureRecognizer();
            // The gesture is attached to the stack layout, not the icon, so the 10-unit margin
            // around the 30x30 icon is tappable too, giving about a 50x50 target (30 + 2 × 10).
            emailTap.Tapped += ToolbarItem_Clicked;

            var emailIcon = new SvgCachedImage
            {
                HeightRequest = 30,
                WidthRequest = 30,
                Source = "resource://PelsaTix.Resources.SVGs.New.Icon_Email_Job.svg",
                Margin = 10
            };

            if (withEmail)
            {
                emailContain.GestureRecognizers.Add(emailTap);
                emailContain.Children.Add(emailIcon);

                grid.Children.Add(emailContain, 2, 0);
            }

            Shell.SetTitleView(this, grid);
        }
        /// <summary>
        /// Blocks the calling thread until the response arrives and decodes the body as UTF-8. Any
        /// WebException, including HTTP error statuses, yields null; other exceptions propagate to
        /// the caller.
        /// </summary>
        public string SendRequest(HttpWebRequest request)
        {
            string responseContent = null;
            try
            {
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    if (request.HaveResponse)
                    {
                        using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                        {
                            responseContent = reader.ReadToEnd();
                        }
                    }
                }
            }
            catch (WebException)
            {
                Console.WriteLine("");
                responseContent = null;
            }

            return responseContent;
        }

        private async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            await _viewModel.ShareJobClicked();
        }

        async void TapSave(System.Object sender, System.EventArgs e)
        {
            // Wraps the currently shown job in a JobItem; the view model does the actual saving.
            JobItem jobItem = new(JobModel);
            await _viewModel.OnJobSave(jobItem);
        }

        async void TapUnSave(System.Object sender, System.EventArgs e)
        {
            JobItem jobItem = new(JobModel);
            await _viewModel.OnJobUnSave(jobItem);
        }

        /// <summary>
        /// "SavedJobs" holds the list as a DataContractSerializer XML string. If that key is
        /// absent, savedJobs stays empty and an empty list is written back.
        /// </summary>
        public async void RemoveOutdatedSavedJob(string id)
        {
            List<SavedJobModel> savedJobs = new();

            List<SavedJobModel> result = new List<SavedJobModel>();

            string json = null;

            if (Barrel.Current.Exists(key: "SavedJobs"))
            {
                string jsonStr = Barrel.Current.Get<string>(key: "SavedJobs");

                byte[] jsonArrBytes = new UTF8Encoding().GetBytes(jsonStr);

                List<SavedJobModel> savedJob;

                using (MemoryStream s = new MemoryStream(jsonArrBytes))
                {
                    DataContractSerializer ser = new DataContractSerializer(typeof(List<SavedJobModel>));
                    savedJob = (List<SavedJobModel>)ser.ReadObject(s);
                }

                // The newest-first order and the cleared Selected and ShowNormal flags are saved
                // along with the removal, so any stored selection state is reset.
                result = savedJob.OrderByDescending(x => x.DateSaved).ToList();

                foreach (SavedJobModel job in result)
                {
                    job.Selected = false;
                    job.ShowNormal = false;
                }

                savedJobs = new List<SavedJobModel>(result);
            }

            // Iterates over a copy because removing from the list being enumerated would throw;
            // every entry with a matching id is removed, not just the first.
            foreach (SavedJobModel job in new List<SavedJobModel>(savedJobs))
            {
                if (job.Id == id)
                {
                    savedJobs.Remove(job);
                }
            }

            using (MemoryStream s = new MemoryStream())
            {
                new DataContractSerializer(typeof(List<SavedJobModel>)).WriteObject(s, savedJobs);

                // Rewinds after writing; otherwise the reader would start at the end of the stream
                // and ReadToEnd would return an empty string.
                s.Seek(0, SeekOrigin.Begin);

                using (StreamReader sr = new StreamReader(s))
                {
                    json = sr.ReadToEnd();
                }
            }

            // The removed id is also stored on its own under "SavedJobToRemove" before the
            // shortened list replaces "SavedJobs".
            Barrel.Current.Add(key: "SavedJobToRemove", data: id, expireIn: TimeSpan.FromMilliseconds(0));
            Barrel.Current.Add(key: "SavedJobs", data: json, expireIn: TimeSpan.FromMilliseconds(0));
        }
    }
}
