/*
 * Backs a paged timeline feed bound as an incrementally loading collection. LoadVineFeed has to
 * run first: on the first call it creates VineFeed with moreVines and LoadMoreVines as its
 * has-more check and loader, and on later calls it refetches the first page and replaces the
 * feed's contents. Both paths replace currentVineTimeline with each response, whose nextPage and
 * anchor drive the next request. VinesLoaded is raised with the first record after a first-page
 * load, and ErrorLoading after a failed load. The class also keeps a pending notification count
 * and an autoplay flag stored in application settings.
 */
using Calsania.WinRT.API;
using Calsania.WinRT.API.Models;
using Calsania.WinRT.Helpers;
using Calsania.WinRT.Models;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.UI.Xaml.Data;

namespace Calsania.WinRT.ViewModels
{
    public class VineModel : BaseModel
    {
        /// <summary>
        /// Private delegate behind ErrorLoading; the load methods check it for null and invoke it
        /// with null sender and null args.
        /// </summary>
        private EventHandler OnErrorLoading;
        public event EventHandler ErrorLoading
        {
            add { OnErrorLoading += value; }
            remove { OnErrorLoading -= value; }
        }

        /// <summary>
        /// Private delegate behind VinesLoaded; it is invoked with the feed's first record as
        /// sender.
        /// </summary>
        private EventHandler OnVinesLoaded;
        public event EventHandler VinesLoaded
        {
            add { OnVinesLoaded += value; }
            remove { OnVinesLoaded -= value; }
        }

        public bool IsAutoPlay
        {
            // The value lives in ApplicationSettings under "IsAutoPlay" rather than in a field.
            get { return ApplicationSettings.GetSetting<bool>("IsAutoPlay", true, true); }
            set
            {
                ApplicationSettings.SetSetting<bool>("IsAutoPlay", value, true);
                NotifyPropertyChanged("IsAutoPlay");
            }
        }

        private int _pendingNotification = 0;
        /// <summary>
        /// Gets or sets the PendingNotificationCount.
        /// </summary>
        public int PendingNotificationCount
        {
            get { return _pendingNotification; }
            set
            {
                _pendingNotification = value;
                NotifyPropertyChanged("PendingNotificationCount");
                // HasPending is derived from this count, so bindings to it are notified as well.
                NotifyPropertyChanged("HasPending");
            }
        }

        public bool HasPending
        {
            get { return PendingNotificationCount > 0; }
        }

        private IncrementalObservableCollection<VineRecord> _vineFeed;
        /// <summary>
        /// Gets or sets the VineFeed.
        /// </summary>
        public IncrementalObservableCollection<VineRecord> VineFeed
        {
            get { return _vineFeed; }
            set
            {
                _vineFeed = value;
                NotifyPropertyChanged("VineFeed");
            }
        }

        private VineTimeline _currentVineTimeline;
        /// <summary>
        /// Gets or sets the VineTimeline.
        /// </summary>
        public VineTimeline currentVineTimeline
        {
            get { return _currentVineTimeline; }
            set
            {
                _currentVineTimeline = value;
                NotifyPropertyChanged("currentVineTimeline");
            }
        }

        /// <summary>
        /// Any failure is caught and ignored, leaving the previous count in place.
        /// </summary>
        public async void UpdatePendingNotifications()
        {
            try
            {
                PendingNotificationCount = await App.vineClient.GetPendingNotifications();
            }
            catch
            {

            }
        }

        private bool moreVines()
        {
            // Depends on LoadVineFeed having assigned currentVineTimeline before the collection
            // first calls it.
            return currentVineTimeline.nextPage != null;
        }

        private IAsyncOperation<LoadMoreItemsResult> LoadMoreVines(uint count)
        {
            Func<Task<LoadMoreItemsResult>> load = async () =>
            {
                try
                {
                    IsLoading = true;
                    // The page is saved before currentVineTimeline is replaced, so the code can
                    // tell afterwards whether this was the first page (-1).
                    int? current = currentVineTimeline.nextPage;

                    currentVineTimeline = await App.vineClient.GetTimeline(
                        -1, -1, "",
                        false, false, false, true, true, currentVineTimeline.nextPage.Value,
                        currentVineTimeline.anchor, 20, true
                    );

                    // Keeps the feed bounded: at 200 or more items the 100 oldest are removed
                    // before appending, so 200 items become 100 and then 120 after a 20-record
                    // page.
                    if(VineFeed.Count >= 200)
                    {
                        for (int i = 0; i < 100; i++)
                            VineFeed.RemoveAt(0);
                    }

                    for (int i = 0; i < currentVineTimeline.records.Count; i++)
                        VineFeed.Add(currentVineTimeline.records[i]);

                    IsLoading = false;

                    // VinesLoaded fires only after a first-page load; its sender is null when the
                    // feed is empty.
                    if(current == -1)
                        if (OnVinesLoaded != null)
                            OnVinesLoaded(VineFeed.FirstOrDefault(), new EventArgs());

                    return new LoadMoreItemsResult { Count = (uint)currentVineTimeline.records.Count };
                }
                catch
                {
                    IsLoading = false;

                    if (OnErrorLoading != null)
                        OnErrorLoading(null, null);

                    // A null nextPage stops further incremental loads, and the feed is emptied
                    // after ErrorLoading is raised.
                    currentVineTimeline.nextPage = null;
                    VineFeed.Clear();

                    return new LoadMoreItemsResult { Count = 0 };
                }
            };
            return load().AsAsyncOperation();
        }

        public async void LoadVineFeed()
        {
            // Reset to page -1 on both paths: a new collection's loader fetches from it, and a
            // refresh requests it directly.
            currentVineTimeline = new VineTimeline() { nextPage = -1 };
            if (VineFeed == null)
            {
                VineFeed = new IncrementalObservableCollection<VineRecord>(moreVines, LoadMoreVines);
            }
            else
            {
                try
                {
                    // If this fails, the old items stay in the feed while currentVineTimeline
                    // remains this fresh page -1 timeline.
                    currentVineTimeline = await App.vineClient.GetTimeline(
                    -1, -1, "",
                    false, false, false, true, true, currentVineTimeline.nextPage.Value,
                    currentVineTimeline.anchor, 20, true
                    );
                }
                catch
                {
                    if (OnErrorLoading != null)
                        OnErrorLoading(null, null);
                    return;
                }
                // The feed is cleared only after a successful fetch, so a failed refresh leaves
                // the previous list shown.
                VineFeed.Clear();
                for (int i = 0; i < currentVineTimeline.records.Count; i++)
                    VineFeed.Add(currentVineTimeline.records[i]);
                if (OnVinesLoaded != null)
                    OnVinesLoaded(VineFeed.FirstOrDefault(), new EventArgs());
            }
        }
    }
}
