/*
 * Builds a detailed job listing from a job-service record and adds description, posting time,
 * company, an application link and an external-apply flag to JobItem. The record constructor
 * copies fields and parses the posted date. It also localises the job type through the resource
 * manager and derives the detail image URL. GetJobPostedString turns the posting time into a
 * localised relative label. Setting Description raises a property-change notification, so bound
 * views refresh when it is assigned later.
 */
using System;
namespace PelsaTix.Models {
    public class FullJobItem : JobItem {
		public string Description
		{
			get { return _description; }
			set { _description = value; RaisePropertyChanged("Description"); }
		}
        public DateTime Posted { get; set; }
		public string PostedString { get; set; }
		public string Company { get; set; }
		public string Link { get; set; }
        public bool ExternalApply { get; set; }

        private string _description;

        public FullJobItem()
        {
		}
        public FullJobItem(com.LanvoTo.JobService.Job j) {
            this.Id = j.JobID;
            this.Title = j.JobTitle;
            this.Location = j.Location;
            this.Salary = j.Salary;
            this.Description = j.JobDescription;
            // PostedDate must match day/month/year with 24-hour time exactly, or ParseExact throws
            // FormatException; the invariant culture keeps parsing independent of the device
            // locale.
            this.Posted = DateTime.ParseExact(j.PostedDate, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
			this.PostedString = GetJobPostedString(Posted);
            this.Company = j.CompanyName;
            this.AlreadyApplied = j.AlreadyApplied;
            // The resource key is "jobtype_" plus the lower-cased type, so a type "Permanent"
            // looks up "jobtype_permanent"; GetString returns null when no key matches.
            this.JobType = Resources.TextResourcing.Mobile.ResourceManager.GetString("jobtype_" + j.JobType.ToLower());
            this.ShowImg = false;
            this.Link = "https://www.lanvoto.com/EmailLink.aspx?eid=42829&rid=0000000000&url=/JobLanding.aspx%3Fr=1%26jid=" + this.Id + "%26utm_source=42829%26utm_medium=Email%26utm_content=1%26utm_campaign=SendAJob" + this.Id;
            if (!string.IsNullOrEmpty(j.ListingImage)) {
                // A listing image path becomes its detail variant by swapping LISTING for DETAIL
                // under the assets host; a path already containing DETAIL is used unchanged.
                if (!j.ListingImage.Contains("DETAIL")) {
                    Img = "https://assets.lanvoto.com/" + j.ListingImage.Replace("LISTING", "DETAIL");
                    if (Img.Contains(".jp_HIDDEN")) Img = Img.Replace(".jp_HIDDEN", ".jpg");
                    else if (Img.Contains("_HIDDEN")) Img = Img.Replace("_HIDDEN", "");
                }
                else {
                    Img = j.ListingImage;
                }
                this.ShowImg = true;
            }
            this.ExternalApply = j.ExternalApply;
		}

		public string GetJobPostedString(DateTime postedDate)
		{
			var diff = DateTime.Now - postedDate;
			string s_posted = "";
			// Compares the Days and Hours components, not totals. At 3 days 14 hours, Days is 3
			// and Hours 14 is over 12, so the count rounds up to 4 for the daysAgo format. At 1
			// day 5 hours the result is yesterday.
			if (diff.Hours <= 1 && diff.Days == 0)
			{
				s_posted = PelsaTix.Resources.TextResourcing.Mobile.lastHour;
			}
			else if (diff.Hours <= 24 && diff.Days == 0)
			{
				s_posted = PelsaTix.Resources.TextResourcing.Mobile.today;
			}
			else if (diff.Days == 1 && diff.Hours <= 12)
			{
				s_posted = PelsaTix.Resources.TextResourcing.Mobile.yesterday;
            }
            else
            {
                int results = diff.Days;
				if (diff.Hours > 12)
				{
					results++;
				}
				s_posted = string.Format(Resources.TextResourcing.Mobile.daysAgo, results);
			}
			return s_posted;
		}
	}
}
