/*
 * Adds incremental loading to an observable collection by passing HasMoreItems and
 * LoadMoreItemsAsync through to delegates given at construction. The collection never fetches
 * anything itself, so items appear only if the supplied load delegate adds them.
 */
using System;
using System.Threading.Tasks;
using Windows.UI.Xaml.Data;
using System.Collections.ObjectModel;

namespace Calsania.WinRT.Models
{
    public class IncrementalObservableCollection<T> : ObservableCollection<T>, ISupportIncrementalLoading
    {
        private Func<bool> _hasMoreItems;
        private Func<uint, Windows.Foundation.IAsyncOperation<LoadMoreItemsResult>> _loadMoreItems;

        public IncrementalObservableCollection(Func<bool> hasMoreItemsImpl, Func<uint, Windows.Foundation.IAsyncOperation<LoadMoreItemsResult>> loadMoreItemsImpl)
            : base()
        {
            _hasMoreItems = hasMoreItemsImpl;
            _loadMoreItems = loadMoreItemsImpl;
        }

        /// <summary>
        /// Lets callers pass an ordinary Task-returning method, which is wrapped with
        /// AsAsyncOperation on each load request.
        /// </summary>
        public IncrementalObservableCollection(Func<bool> hasMoreItemsImpl, Func<uint, Task<LoadMoreItemsResult>> loadMoreItemsImpl)
            : this(hasMoreItemsImpl, count => loadMoreItemsImpl(count).AsAsyncOperation())
        {
        }

        public bool HasMoreItems
        {
            get
            {
                // The delegate runs on every read, so the answer always reflects the current
                // state.
                return _hasMoreItems();
            }
        }

        public Windows.Foundation.IAsyncOperation<LoadMoreItemsResult> LoadMoreItemsAsync(uint count)
        {
            return _loadMoreItems(count);
        }
    }
}
