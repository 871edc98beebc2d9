/*
 * Wraps an application record from the job-application service for a recent-applications list. It
 * copies the ids, title and location, then builds two labels from the application date at
 * construction. GetDateString gives a localised last-hour, today or yesterday label and otherwise
 * falls back to the date itself. GetAppString gives a compact age in minutes, hours or days. Both
 * labels are fixed when the object is built and do not update as time passes.
 */
using System;
using com.lanvoto;
namespace PelsaTix.Models
{
    public class RecentAppModel
    {
		public RecentAppModel() { }
		public RecentAppModel(com.lanvoto.JobAppService.AppItem a) {
			this.JobId = a.JobID;
			this.AppId = a.ApplicationID;
			this.Title = a.JobTitle;
			this.Location = a.JobLocation;
			this.DateApp = a.ApplicationDate;
			this.DateString = GetDateString(DateApp);
            this.DateAppString = GetAppString(DateApp);
		}

		public string GetDateString(DateTime appDate)
		{
			var diff = DateTime.Now - appDate;
			string s_posted = "";
			if (diff.Hours <= 1 && diff.Days == 0)
			{
				s_posted = Resources.TextResourcing.Mobile.lastHour;
			}
			else if (diff.Hours <= 24 && diff.Days == 0)
			{
				s_posted = Resources.TextResourcing.Mobile.today;
			}
			else if (diff.Days == 1 && diff.Hours <= 12)
			{
				s_posted = Resources.TextResourcing.Mobile.yesterday;
			}
            else
            {
				int results = diff.Days;
				if (diff.Hours > 12)
				{
					results++;
				}
				// Older applications show the calendar date as day, abbreviated month and year
				// instead of a day count.
				s_posted = appDate.ToString("dd MMM yyyy");
            }
			return s_posted;
		}

        public string GetAppString(DateTime postedDate)
        {
            var diff = DateTime.Now - postedDate;
            string s_posted = "";
            if (diff.Hours <= 1 && diff.Days == 0) {
                s_posted = diff.Minutes.ToString() + "m";
            }
            else if (diff.Hours <= 24 && diff.Days == 0) {
                s_posted = diff.Hours.ToString() + "h";
            }
            else {
                // A leftover over 12 hours rounds the day count up, so 2 days 13 hours gives "3d".
                int results = diff.Days;
                if (diff.Hours > 12) {
                    results++;
                }
                s_posted = results.ToString() + "d";
            }
            return s_posted;
        }
		public string JobId { get; set; }
        public string AppId { get; set; }
		public string Title { get; set; }
		public string Location { get; set; }
		public DateTime DateApp { get; set; }
        public string DateString { get; set; }
        public string DateAppString { get; set; }
    }
}
