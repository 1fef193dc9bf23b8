/*
 * Drives an explore screen that shows a paged list of vine records, picked by channel, by tag, or
 * from one of two fixed feeds, together with a header title and colours. Each Load method first
 * sets the header properties and resets currentVineTimeline to a first-page cursor (nextPage -1).
 * If VineFeed does not exist yet, the method builds an incremental collection whose loader fetches
 * pages on demand through App.vineClient.GetTimeline and advances the shared cursor. If VineFeed
 * already exists, the method fetches the first page itself and replaces the feed's contents.
 * Listeners learn the outcome through the VinesLoaded and ErrorLoading events.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media.Imaging;
using Windows.Foundation;

using Calsania.WinRT.Models;
using Calsania.WinRT.API.Models;

namespace Calsania.WinRT.ViewModels
{
    /// <summary>
    /// Bindable state for the explore view; every property setter calls NotifyPropertyChanged with
    /// the property's own name, so bound XAML refreshes when a value is assigned.
    /// </summary>
    public class ExploreModel : BaseModel
    {
        /// <summary>
        /// ErrorLoading is raised with a null sender and null args whenever a fetch throws.
        /// VinesLoaded is raised after a first page is shown, and its sender is the feed's first
        /// record (null when the page is empty), not this model.
        /// </summary>
        public event EventHandler ErrorLoading, VinesLoaded;

        private IncrementalObservableCollection<VineRecord> _vineFeed;
        /// <summary>
        /// Paging cursor shared by every load path: its nextPage and anchor go into each request,
        /// and a null nextPage tells the incremental collection that nothing more is to be loaded.
        /// </summary>
        private VineTimeline _currentVineTimeline;
        private string _headerTitle;
        private SolidColorBrush _headerBackgroundBrush;
        private SolidColorBrush _headerForegroundBrush;

        #region Properties

        /// <summary>
        /// Created only by whichever Load method runs while this is still null; later calls keep
        /// the same instance and just clear and refill it.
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
        public VineTimeline currentVineTimeline
        {
            get { return _currentVineTimeline; }
            set
            {
                _currentVineTimeline = value;
                NotifyPropertyChanged("currentVineTimeline");
            }
        }

        public string HeaderTitle
        {
            get { return _headerTitle; }
            set
            {
                _headerTitle = value;
                NotifyPropertyChanged("HeaderTitle");
            }
        }
        /// <summary>
        /// Can be null, because LoadChannel assigns whatever brush it is given and its default is
        /// null.
        /// </summary>
        public SolidColorBrush HeaderBackgroundBrush
        {
            get { return _headerBackgroundBrush; }
            set
            {
                _headerBackgroundBrush = value;
                NotifyPropertyChanged("HeaderBackgroundBrush");
            }
        }
        public SolidColorBrush HeaderForegroundBrush
        {
            get { return _headerForegroundBrush; }
            set
            {
                _headerForegroundBrush = value;
                NotifyPropertyChanged("HeaderForegroundBrush");
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Shows one channel's timeline; the channel goes in GetTimeline's second argument and the
        /// tag argument is empty. The optional header values default to an empty title and null
        /// brushes, which are assigned unchanged.
        /// </summary>
        public async void LoadChannel(int channel, string name = "", SolidColorBrush background = null, SolidColorBrush foreground = null)
        {
            HeaderTitle = name;
            HeaderBackgroundBrush = background;
            HeaderForegroundBrush = foreground;

            // Resetting to -1 before either branch makes the next request ask for the first page,
            // however far a previous listing had paged.
            currentVineTimeline = new VineTimeline() { nextPage = -1 };


            if (VineFeed != null)
            {
                try
                {
                    // The result replaces the cursor, so its nextPage and anchor become the
                    // starting point for the collection's next on-demand load.
                    currentVineTimeline = await App.vineClient.GetTimeline(-1, channel, "", false, false, false, false, true, (int) currentVineTimeline.nextPage, currentVineTimeline.anchor, 20, true);
                }
                catch
                {
                    // On failure, report the error and return before VineFeed is touched, so the
                    // previous listing stays visible under the header already changed above.
                    if (ErrorLoading != null)
                    {
                        ErrorLoading(null, null);
                    }
                    return;
                }
                // Clearing and refilling one record at a time keeps the bound instance, and with
                // it the loader it was built with, instead of assigning a new collection.
                VineFeed.Clear();
                for (int i = 0; i < currentVineTimeline.records.Count; i++)
                {
                    VineFeed.Add(currentVineTimeline.records[i]);
                }
                if (VinesLoaded != null)
                {
                    // Raised on every call that reaches this point, since this branch always loads
                    // the first page.
                    VinesLoaded(VineFeed.FirstOrDefault(), new EventArgs());
                }
            }
            else
            {
                // The first argument is the has-more test: paging continues while the cursor has a
                // nextPage and stops once it is null. The second is the loader; it ignores the
                // requested count, because the request always asks for 20.
                VineFeed = new IncrementalObservableCollection<VineRecord>(() => { return currentVineTimeline.nextPage != null; }, (count) =>
                {
                    // Held in a Func so the async lambda can be started and its Task turned into
                    // the asynchronous operation that the loader has to return.
                    Func<Task<Windows.UI.Xaml.Data.LoadMoreItemsResult>> loadMore = async () =>
                    {
                        try
                        {
                            IsLoading = true;
                            // Read before the await replaces currentVineTimeline, so the check
                            // below can tell whether this call fetched the first page.
                            int nextPage = (int) currentVineTimeline.nextPage;
                            currentVineTimeline = await App.vineClient.GetTimeline(-1, channel, "", false, false, false, false, true, (int) currentVineTimeline.nextPage, currentVineTimeline.anchor, 20, true);
                            // Bounds the feed by dropping the oldest 100 records once it holds 200
                            // or more: with 200 items and a 20-record page, the feed goes down to
                            // 100 and then up to 120. The trim runs before the append, so the
                            // count goes past 200 only by less than one page.
                            if (VineFeed.Count >= 200)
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
                            // Only the page requested with -1 counts as an initial load, so in
                            // this branch VinesLoaded fires once per listing and not for each
                            // later page.
                            if (nextPage == -1 && VinesLoaded != null)
                            {
                                VinesLoaded(VineFeed.FirstOrDefault(), new EventArgs());
                            }
                            // Reports how many records this page added, as the incremental loading
                            // result expects.
                            return new Windows.UI.Xaml.Data.LoadMoreItemsResult()  { Count = (uint) currentVineTimeline.records.Count };
                        }
                        catch
                        {
                            // IsLoading is reset on both the success and the failure path, so a
                            // busy indicator bound to it does not stay on.
                            IsLoading = false;
                            if (ErrorLoading != null)
                            {
                                ErrorLoading(null, null);
                            }
                            // A null nextPage makes the has-more test false, so after a failure
                            // the collection stops asking for pages until a Load method resets the
                            // cursor.
                            currentVineTimeline.nextPage = null;
                            VineFeed.Clear();
                            return new Windows.UI.Xaml.Data.LoadMoreItemsResult() { Count = 0 };
                        }
                    };
                    // AsAsyncOperation converts the Task into the WinRT operation type that the
                    // loader delegate returns.
                    return loadMore().AsAsyncOperation();
                });
            }
        }

        /// <summary>
        /// Same flow as LoadChannel, but it filters by tag through GetTimeline's third argument and
        /// passes -1 as the channel. The header shows the tag with a leading '#', so "cats" becomes
        /// "#cats".
        /// </summary>
        public async void LoadTag(string tag)
        {
            HeaderTitle = "#" + tag;
            // The brush is read from application resources by key and cast; a value of another
            // type would fail the cast before any loading starts.
            HeaderBackgroundBrush = (SolidColorBrush) Application.Current.Resources["CalsaniaGreenBrush"];
            HeaderForegroundBrush = new SolidColorBrush(Colors.White);

            currentVineTimeline = new VineTimeline() { nextPage = -1 };


            if (VineFeed != null)
            {
                try
                {
                    // Same first-page request as the loader below; it differs from LoadChannel's
                    // request only in the channel and tag arguments.
                    currentVineTimeline = await App.vineClient.GetTimeline(-1, -1, tag, false, false, false, false, true, (int) currentVineTimeline.nextPage, currentVineTimeline.anchor, 20, true);
                }
                catch
                {
                    if (ErrorLoading != null)
                    {
                        ErrorLoading(null, null);
                    }
                    // As in LoadChannel, a failed first page leaves the old records in place under
                    // the new "#tag" header.
                    return;
                }
                VineFeed.Clear();
                for (int i = 0; i < currentVineTimeline.records.Count; i++)
                {
                    VineFeed.Add(currentVineTimeline.records[i]);
                }
                if (VinesLoaded != null)
                {
                    VinesLoaded(VineFeed.FirstOrDefault(), new EventArgs());
                }
                
            }
            else
            {
                // Same incremental loader as in LoadChannel, with the tag query; the trimming,
                // first-page and failure rules described there apply unchanged.
                VineFeed = new IncrementalObservableCollection<VineRecord>(() => { return currentVineTimeline.nextPage != null; }, (count) =>
                {
                    Func<Task<Windows.UI.Xaml.Data.LoadMoreItemsResult>> loadMore = async () =>
                    {
                        try
                        {
                            IsLoading = true;
                            int nextPage = (int) currentVineTimeline.nextPage;
                            currentVineTimeline = await App.vineClient.GetTimeline(-1, -1, tag, false, false, false, false, true, (int) currentVineTimeline.nextPage, currentVineTimeline.anchor, 20, true);
                            if (VineFeed.Count >= 200)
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
                            if (nextPage == -1 && VinesLoaded != null)
                            {
                                VinesLoaded(VineFeed.FirstOrDefault(), new EventArgs());
                            }
                            return new Windows.UI.Xaml.Data.LoadMoreItemsResult() { Count = (uint) currentVineTimeline.records.Count };
                        }
                        catch
                        {
                            IsLoading = false;
                            if (ErrorLoading != null)
                            {
                                ErrorLoading(null, null);
                            }
                            // After a failed page the list stays empty and stops paging until a
                            // Load method runs again.
                            currentVineTimeline.nextPage = null;
                            VineFeed.Clear();
                            return new Windows.UI.Xaml.Data.LoadMoreItemsResult() { Count = 0 };
                        }
                    };
                    return loadMore().AsAsyncOperation();
                });
            }
        }

        /// <summary>
        /// Loads the fixed "Popular Now" feed: no channel and no tag, with GetTimeline's fifth
        /// argument set to true. Otherwise it follows LoadChannel step for step.
        /// </summary>
        public async void LoadPopularNow()
        {
            HeaderTitle = "Popular Now";
            HeaderBackgroundBrush = (SolidColorBrush)Application.Current.Resources["CalsaniaGreenBrush"];
            HeaderForegroundBrush = new SolidColorBrush(Colors.White);

            currentVineTimeline = new VineTimeline() { nextPage = -1 };


            if (VineFeed != null)
            {
                try
                {
                    // First page fetched directly into the existing feed, using the same argument
                    // list as the loader below.
                    currentVineTimeline = await App.vineClient.GetTimeline(-1, -1, "", false, true, false, false, true, (int) currentVineTimeline.nextPage, currentVineTimeline.anchor, 20, true);
                }
                catch
                {
                    if (ErrorLoading != null)
                    {
                        ErrorLoading(null, null);
                    }
                    return;
                }
                VineFeed.Clear();
                for (int i = 0; i < currentVineTimeline.records.Count; i++)
                {
                    VineFeed.Add(currentVineTimeline.records[i]);
                }
                if (VinesLoaded != null)
                {
                    VinesLoaded(VineFeed.FirstOrDefault(), new EventArgs());
                }
            }
            else
            {
                VineFeed = new IncrementalObservableCollection<VineRecord>(() => { return currentVineTimeline.nextPage != null; }, (count) =>
                {
                    Func<Task<Windows.UI.Xaml.Data.LoadMoreItemsResult>> loadMore = async () =>
                    {
                        try
                        {
                            IsLoading = true;
                            int nextPage = (int) currentVineTimeline.nextPage;
                            currentVineTimeline = await App.vineClient.GetTimeline(-1, -1, "", false, true, false, false, true, (int) currentVineTimeline.nextPage, currentVineTimeline.anchor, 20, true);
                            // Each of the four loaders keeps its own copy of the 200/100 trim and
                            // the page size of 20, so changing either means editing all of them.
                            if (VineFeed.Count >= 200)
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
                            if (nextPage == -1 && VinesLoaded != null)
                            {
                                VinesLoaded(VineFeed.FirstOrDefault(), new EventArgs());
                            }
                            return new Windows.UI.Xaml.Data.LoadMoreItemsResult() { Count = (uint) currentVineTimeline.records.Count };
                        }
                        catch
                        {
                            IsLoading = false;
                            if (ErrorLoading != null)
                            {
                                ErrorLoading(null, null);
                            }
                            currentVineTimeline.nextPage = null;
                            VineFeed.Clear();
                            return new Windows.UI.Xaml.Data.LoadMoreItemsResult() { Count = 0 };
                        }
                    };
                    // As in the other methods, the collection calls this loader whenever the bound
                    // list needs more items.
                    return loadMore().AsAsyncOperation();
                });
            }
        }

        /// <summary>
        /// Loads "On The Rise"; it matches LoadPopularNow except that GetTimeline's sixth argument
        /// is true instead of the fifth.
        /// </summary>
        public async void LoadRising()
        {
            HeaderTitle = "On The Rise";
            HeaderBackgroundBrush = (SolidColorBrush)Application.Current.Resources["CalsaniaGreenBrush"];
            HeaderForegroundBrush = new SolidColorBrush(Colors.White);

            currentVineTimeline = new VineTimeline() { nextPage = -1 };


            if (VineFeed != null)
            {
                try
                {
                    // Only the sixth boolean differs from LoadPopularNow's request; the page size
                    // of 20 and the anchor handling are the same.
                    currentVineTimeline = await App.vineClient.GetTimeline(-1, -1, "", false, false, true, false, true, (int) currentVineTimeline.nextPage, currentVineTimeline.anchor, 20, true);
                }
                catch
                {
                    if (ErrorLoading != null)
                    {
                        ErrorLoading(null, null);
                    }
                    return;
                }
                VineFeed.Clear();
                for (int i = 0; i < currentVineTimeline.records.Count; i++)
                {
                    VineFeed.Add(currentVineTimeline.records[i]);
                }
                if (VinesLoaded != null)
                {
                    VinesLoaded(VineFeed.FirstOrDefault(), new EventArgs());
                }
            }
            else
            {
                // Same has-more test and loader shape as the other three methods, here with the
                // rising flag set.
                VineFeed = new IncrementalObservableCollection<VineRecord>(() => { return currentVineTimeline.nextPage != null; }, (count) =>
                {
                    Func<Task<Windows.UI.Xaml.Data.LoadMoreItemsResult>> loadMore = async () =>
                    {
                        try
                        {
                            IsLoading = true;
                            int nextPage = (int) currentVineTimeline.nextPage;
                            currentVineTimeline = await App.vineClient.GetTimeline(-1, -1, "", false, false, true, false, true, (int) currentVineTimeline.nextPage, currentVineTimeline.anchor, 20, true);
                            if (VineFeed.Count >= 200)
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
                            if (nextPage == -1 && VinesLoaded != null)
                            {
                                VinesLoaded(VineFeed.FirstOrDefault(), new EventArgs());
                            }
                            return new Windows.UI.Xaml.Data.LoadMoreItemsResult() { Count = (uint) currentVineTimeline.records.Count };
                        }
                        catch
                        {
                            IsLoading = false;
                            if (ErrorLoading != null)
                            {
                                ErrorLoading(null, null);
                            }
                            // Same failure handling as the other loaders: paging stops, the feed
                            // empties and zero items are reported.
                            currentVineTimeline.nextPage = null;
                            VineFeed.Clear();
                            return new Windows.UI.Xaml.Data.LoadMoreItemsResult() { Count = 0 };
                        }
                    };
                    return loadMore().AsAsyncOperation();
                });
            }
        }
        #endregion


    }
}
