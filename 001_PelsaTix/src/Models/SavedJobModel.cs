/*
 * Represents a saved job copied from a JobItem, with the save time stamped to now. Its Selected
 * and ShowNormal flags raise change notifications for data binding.
 */
using System;
namespace PelsaTix.Models
{
	public class SavedJobModel : JobItem
	{
        public DateTime DateSaved { get; set; }
        private bool _selected;
        public bool Selected
        {
            get { return _selected; }
            set { _selected = value; RaisePropertyChanged("Selected"); }
        }
        private bool _showNormal;
        public bool ShowNormal
        {
            get { return _showNormal; }
            set { _showNormal = value; RaisePropertyChanged("ShowNormal"); }
        }

        public SavedJobModel() { }
        public SavedJobModel(JobItem j)
        {
            this.Id = j.Id;
            this.Title = j.Title;
            this.Location = j.Location;
            this.Salary = j.Salary;
            this.AlreadyApplied = j.AlreadyApplied;
            this.JobType = j.JobType;
            this.ShowImg = false;
            // The image is shown only when the source has a non-empty image URL; otherwise ShowImg
            // stays false.
            if (!string.IsNullOrEmpty(j.Img))
            {
                this.Img = j.Img;
                this.ShowImg = true;
            }
            this.Posted = j.Posted;
            this.PostedString = j.PostedString;
            this.DateSaved = DateTime.Now;
        }

		public string GetJobPostedString(DateTime postedDate)
		{
			var diff = DateTime.Now - postedDate;
			string s_posted = "";
			if (diff.Hours <= 1 && diff.Days == 0)
			{
				// Uses total minutes, so 90 minutes (Days 0, Hours 1) gives "90m". Later same-day
				// ages give whole hours, and older ones give days, rounded up past 12 hours.
				s_posted = ((int)diff.TotalMinutes).ToString() + "m";
			}
			else if (diff.Hours <= 24 && diff.Days == 0)
			{
				s_posted = diff.Hours.ToString() + "h";
			}
			else
			{
				int results = diff.Days;
				if (diff.Hours > 12)
				{
					results++;
				}
				s_posted = results.ToString() + "d";
			}
			return s_posted;
		}
	}
}
