/*
 * Builds a list of either tag or user search results that loads more pages on demand, for a search
 * page to bind to. The constructor flag picks tag or user mode once. Search resets the paging
 * state and swaps in a fresh collection. Its loader fetches 20 results per call, taking the next
 * page and anchor from the current search object and then replacing that object. Each fetched
 * record is tidied for display before it is appended, and setting SearchRecords raises a change
 * notification so bound views pick up the new collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.UI.Xaml.Data;
using Calsania.WinRT.API;
using Calsania.WinRT.API.Models;
using Calsania.WinRT.Models;
using Calsania.WinRT.ViewModels;

namespace Calsania.WinRT.ViewModels
{
    /// <summary>
    /// Grabs user or tag search results to go into the search page XAML. Has functionality
    /// to grab next page of results.
    /// </summary>
    public class SearchModel : BaseModel
    {
        IncrementalObservableCollection<object> _searchRecords;

        public SearchModel(bool isTags = false)
        {
            this.isTags = isTags;
        }

        /// <summary>
        /// Set only by the constructor, so every search from one model runs in the same mode and
        /// both lambdas below branch on it at call time.
        /// </summary>
        bool isTags = false;
        string query;

        /// <summary>
        /// Sets the UI data sources of the page to the results of a hyperlink search, or search by keyword.
        /// Requires a transform to render the page.
        /// </summary>
        /// <param name="query"></param>
        public void Search(string query)
        {
            // A next page of -1 marks a search that has not fetched anything yet, and it is sent
            // as the page number of the first request.
            if (isTags)
                currentTagSearch = new TagSearch { nextPage = -1 };
            else
                currentUserSearch = new UserSearch { nextPage = -1 };
            this.query = query;
            SearchRecords = new IncrementalObservableCollection<object>(
                () =>
                {
                    // Loading continues while the latest response carries a next page; once a
                    // response returns a null next page, no more loads are offered.
                    return isTags ? currentTagSearch.nextPage != null : currentUserSearch.nextPage != null;
                },
                async (count) =>
                {
                    IsLoading = true;
                    // The response replaces the current search object, so its next page and anchor
                    // drive the following call; a missing anchor is sent as 0.
                    if (isTags)
                        currentTagSearch = await App.vineClient.GetTag(this.query, (int)currentTagSearch.nextPage, 20, currentTagSearch.anchor ?? 0);
                    else
                        currentUserSearch = await App.vineClient.GetUser(this.query, (int)currentUserSearch.nextPage, 20, currentUserSearch.anchor ?? 0);
                    // Records are tidied in place on the response and then appended one by one to
                    // the bound collection.
                    int i = 0;
                    while (i < (isTags ? currentTagSearch.records.Count : currentUserSearch.records.Count))
                    {
                        if (isTags)
                            currentTagSearch.records[i].tag = "#" + currentTagSearch.records[i].tag;
                        else
                        {
                            if (!String.IsNullOrWhiteSpace(currentUserSearch.records[i].description))
                            {
                                currentUserSearch.records[i].description = currentUserSearch.records[i].description.Replace(Environment.NewLine, "");

                                // Descriptions over 50 characters are cut to their first 49, so a
                                // 60 character description keeps 49 and one of exactly 50 is kept
                                // whole.
                                if (currentUserSearch.records[i].description.Length > 50)
                                    currentUserSearch.records[i].description = currentUserSearch.records[i].description.Remove(49);

                            }
                            if (!String.IsNullOrWhiteSpace(currentUserSearch.records[i].location))
                                currentUserSearch.records[i].location = currentUserSearch.records[i].location.Replace(Environment.NewLine, "");
                        }
                        SearchRecords.Add(isTags ? (object)currentTagSearch.records[i] : currentUserSearch.records[i]);
                        i += 1;
                    }
                    IsLoading = false;
                    // The count reported is the number of records in this page, for example 20 for
                    // a full page, not the total collected so far.
                    return new LoadMoreItemsResult { Count = (uint)(isTags ? currentTagSearch.records.Count : currentUserSearch.records.Count) };
                });
        }

        public UserSearch currentUserSearch { get; set; }
        public TagSearch currentTagSearch { get; set; }
        public IncrementalObservableCollection<object> SearchRecords
        {
            get
            {
                return _searchRecords;
            }
            set
            {
                _searchRecords = value;
                NotifyPropertyChanged("SearchRecords");
            }
        }
    }

}
