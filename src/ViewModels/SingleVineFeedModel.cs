/*
 * Shows the feed of records tied to one id as a list that loads more pages on demand, trimming
 * older records as it grows. The first LoadFeed call creates the collection with HasMoreItems and
 * a loader that fetches 20 records per call, carrying the timeline's next page and anchor from one
 * response to the next. Later calls fetch the first page directly and replace the list contents.
 * currentVineTimeline is the paging state shared by both paths and by HasMoreItems. VinesLoaded
 * fires after a first page is shown, and ErrorLoading fires when a fetch throws.
 */
using System;
using System.Linq;
using Windows.UI.Xaml.Data;
using Calsania.WinRT.API;
using Calsania.WinRT.API.Models;
using Calsania.WinRT.Models;
using Windows.Media.Playback;
using Windows.Media.Core;
using Windows.UI.Popups;
using Calsania.WinRT.ViewModels;

namespace Calsania.WinRT.ViewModels
{
    /// <summary>
    /// Grabs the vine feed of a single entry to go into the page XAML. Has functionality
    /// to grab next page of results.
    /// </summary>
    public class SingleVineFeedModel : BaseModel
    {
        IncrementalObservableCollection<VineRecord> _vineFeed;

        /// <summary>
        /// grab initial vine feed associated to id of entry clicked
        /// </summary>
        /// <param name="id"></param>
        public async void LoadFeed(long id)
        {
            // Resetting to a next page of -1 marks the start of the feed, and both paths send it
            // as the page number of their first request.
            currentVineTimeline = new VineTimeline { nextPage = -1 };
            if (VineFeed == null)
            {
                VineFeed = new IncrementalObservableCollection<VineRecord>(
                    HasMoreItems,
                    async (count) =>
                    {
                        try
                        {
                            IsLoading = true;
                            // The page number is saved before the request replaces the timeline,
                            // so the check below can tell whether this call fetched the first
                            // page.
                            int? nextPage = currentVineTimeline.nextPage;
                            currentVineTimeline = await App.vineClient.GetTimeline(id, -1, "", true, false, false, false, true, (int)currentVineTimeline.nextPage, currentVineTimeline.anchor, 20, true);
                            // Before appending, a feed holding 200 or more records drops its
                            // oldest 100, so 200 records become 100 and then 120 after a 20 record
                            // page.
                            if (VineFeed.Count >= 200) // cap grabbed records at 200
                            {
                                for (int i = 0; i < 100; i++)
                                {
                                    VineFeed.RemoveAt(0);
                                }
                            }
                            for (int i = 0; i < currentVineTimeline.records.Count; i++)
                            {
                                VineFeed.Add(currentVineTimeline.records[i]);
                            }
                            IsLoading = false;
                            // Only the first page raises VinesLoaded; the sender is the first
                            // record in the feed, or null if the feed is empty.
                            if (nextPage == -1 && nextPage != null && VinesLoaded != null)
                                VinesLoaded(VineFeed.FirstOrDefault(), new EventArgs());
                            return new LoadMoreItemsResult { Count = (uint)currentVineTimeline.records.Count };
                        }
                        catch
                        {
                            IsLoading = false;
                            if (ErrorLoading != null)
                                ErrorLoading(null, null);
                            // Clearing the next page makes HasMoreItems return false, so no
                            // further loads are attempted after a failure.
                            currentVineTimeline.nextPage = null;
                            VineFeed.Clear();
                            return new LoadMoreItemsResult { Count = 0 };
                        }
                    }

                );
            }
            else
            {
                try
                {
                    // The collection already exists here, so the first page is fetched directly
                    // and swapped in rather than waiting for the loader to be called.
                    currentVineTimeline = await App.vineClient.GetTimeline(id, -1, "", true, false, false, false, true, (int)currentVineTimeline.nextPage, currentVineTimeline.anchor, 20, true);
                }
                catch
                {
                    if (ErrorLoading != null)
                        ErrorLoading(null, null);
                    // On failure the existing records stay in place and VinesLoaded is not raised.
                    return;
                }
                // The contents are cleared and refilled instead of assigning a new collection, so
                // views bound to VineFeed keep the same instance.
                VineFeed.Clear();
                for (int i = 0; i < currentVineTimeline.records.Count; i++)
                {
                    VineFeed.Add(currentVineTimeline.records[i]);
                }
                if (VinesLoaded != null)
                    VinesLoaded(VineFeed.FirstOrDefault(), new EventArgs());
            }
        }

        /// <summary>
        /// if user indicated something went wrong, for example, don't want to try to keep grabbing records w/ ongoing error
        /// </summary>
        public event EventHandler ErrorLoading;

        public event EventHandler VinesLoaded;


        private bool HasMoreItems()
        {
            // Reports more items while the latest response carries a next page, including the -1
            // start marker set by LoadFeed.
            return currentVineTimeline.nextPage != null;
        }

        /// <summary>
        /// record collection currently being worked with
        /// </summary>
        public IncrementalObservableCollection<VineRecord> VineFeed
        {
            get
            {
                return _vineFeed;
            }
            set
            {
                _vineFeed = value;
                NotifyPropertyChanged("VineFeed");
            }
        }

        VineTimeline _currentVineTimeline;
        public VineTimeline currentVineTimeline
        {
            get
            {
                return _currentVineTimeline;
            }
            set
            {
                _currentVineTimeline = value;
                NotifyPropertyChanged("currentVineTimeline");
            }
        }
    }

}
