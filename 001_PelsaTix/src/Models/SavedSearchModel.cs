/*
 * Extends SearchModel with a saved search's name, email alert frequency, id and creation date. An
 * instance can start empty, copy an in-memory search before it is saved, or be rebuilt from a
 * saved-search service item whose query fields map onto the search properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.lanvoto;
namespace PelsaTix.Models
{
    public class SavedSearchModel : SearchModel
    {
        public SavedSearchModel() {
			Industries = new List<string>();
			EmailAlert = 0;
		}
        public SavedSearchModel(SearchModel search) {
			Keywords = search.Keywords;
			Location = search.Location;
			JobTitle = search.JobTitle;
			JobType = search.JobType;
			// The same Industries list instance is shared with the source search, so later edits
			// to either list show in both.
			Industries = search.Industries;
			EmailAlert = 0;
			Proximity = search.Proximity;
			Sortby = search.Sortby;
			Posted = search.Posted;
        }
        public SavedSearchModel(com.lanvoto.SavedSearchService.SavedSearchItem search)
        {
            this.SearchName = search.SearchName;
            this.Keywords = search.Query.KeywordQuery;
			this.Location = search.Query.LocationQuery;
            this.JobTitle = search.Query.RoleQuery;
            this.JobType = search.Query.JobType;
            if (!string.IsNullOrWhiteSpace(search.Query.MarketList))
            {
                // A pipe-delimited market list such as "A|B" becomes ["A","B"]; blank input gives
                // an empty list, never null.
                this.Industries = search.Query.MarketList.Split(new char[] { '|' }).ToList();
            }
            else
            {
                this.Industries = new List<string>();
            }
            this.EmailAlert = search.EmailFrequency;
			this.Id = search.SearchID;
			this.CreatedDate = search.CreatedDate;
            this.Proximity = search.Query.Proximity;
            // Only the exact sort code EXPLORER_DATE_DESC maps to Latest; every other value, null
            // included, maps to Best Match.
            this.Sortby = search.Query.SortOrder == "EXPLORER_DATE_DESC" ? "Latest" : "Best Match";
            this.Posted = search.Query.Days;
		}

        private string _searchName;
        public string SearchName
        {
            get { return _searchName; }
            set { _searchName = value; RaisePropertyChanged("SearchName"); }
        }
        public int EmailAlert { get; set; }
        public string Id { get; set; }
        public DateTime CreatedDate { get; set; }

    }
}
