/*
 * Records a past search as a SearchModel snapshot with its time and whether filters were applied,
 * and defines content equality for such records. The constructor turns empty strings into null and
 * copies the industries list. SearchHistoryComparer compares and hashes only the search fields and
 * ignores SearchDate and HasFilter, so identical searches made at different times count as equal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace PelsaTix.Models
{
    public class SearchHistoryModel : SearchModel
    {
        public SearchHistoryModel() {

        }
        public SearchHistoryModel(SearchModel model)
        {
            this.SearchDate = DateTime.Now;
            this.Keywords = string.IsNullOrEmpty(model.Keywords) ? null : model.Keywords;
            this.JobTitle = string.IsNullOrEmpty(model.JobTitle) ? null : model.JobTitle;
            this.Location = string.IsNullOrEmpty(model.Location) ? null : model.Location;
            this.JobType = string.IsNullOrEmpty(model.JobType) ? null : model.JobType;
            // A fresh list stops the history entry from changing when the source search's
            // industries are edited. model.Industries must not be null, because the List
            // constructor throws on null.
            this.Industries = new List<string>(model.Industries);
            this.Proximity = model.Proximity;
            this.Posted = model.Posted;
            this.Sortby = string.IsNullOrEmpty(model.Sortby) ? null : model.Sortby;
            // Only job type and industries set HasFilter; keywords, location, proximity, posting
            // age and sort order do not.
            if (!string.IsNullOrEmpty(this.JobType) || this.Industries.Count > 0)
            {
                HasFilter = true;
            }
        }
        public DateTime SearchDate { get; set; }
        public bool HasFilter { get; set; }

    }

    public class SearchHistoryComparer : IEqualityComparer<SearchHistoryModel>
    {
        /// <summary>
        /// Industries must match in the same order, and both lists must be non-null because
        /// SequenceEqual is called on them.
        /// </summary>
        public bool Equals(SearchHistoryModel x, SearchHistoryModel y)
        {
            //Check whether the compared objects reference the same data.
            if (Object.ReferenceEquals(x, y)) return true;

            //Check whether any of the compared objects is null.
            if (x is null || y is null) return false;

            //Check whether the items properties are equal.

            return x.Keywords == y.Keywords && x.JobTitle == y.JobTitle && x.Location == y.Location && x.JobType == y.JobType
                && x.Proximity == y.Proximity && x.Posted == y.Posted && x.Sortby == y.Sortby && x.Industries.SequenceEqual(y.Industries);
        }

        public int GetHashCode(SearchHistoryModel item)
        {
            var firstHash = string.IsNullOrEmpty(item.Keywords) ? 0 : item.Keywords.GetHashCode();
            var secondHash = string.IsNullOrEmpty(item.JobTitle) ? 0 : item.JobTitle.GetHashCode();
            var thirdHash = string.IsNullOrEmpty(item.Location) ? 0 : item.Location.GetHashCode();
            var fourthHash = string.IsNullOrEmpty(item.JobType) ? 0 : item.JobType.GetHashCode();
            var fivethHash = item.Proximity.GetHashCode();
            var sixthHash = string.IsNullOrEmpty(item.Posted) ? 0 : item.Posted.GetHashCode();
            var seventhHash = string.IsNullOrEmpty(item.Sortby) ? 0 : item.Sortby.GetHashCode();
            // XOR of the industry hashes ignores order, which still agrees with the
            // order-sensitive Equals because equal sequences always hash alike. Empty or null
            // strings hash to 0, matching the null normalisation in the constructor.
            var eighthHash = (item.Industries == null || item.Industries.Count == 0) ? 0 : item.Industries.Aggregate(0, (hash, industry) => hash ^ (industry == null ? 0 : industry.GetHashCode()));
            return firstHash ^ secondHash ^ thirdHash ^ fourthHash ^ fivethHash ^ sixthHash ^ seventhHash ^ eighthHash;
        }
    }
}
