using System;
using Windows.UI.Xaml.Data;
using System.Collections.ObjectModel;

namespace Calsania.WinRT.Models
{
    public class IncrementalObservableCollection<T> : ObservableCollection<T>, ISupportIncrementalLoading
    {
        private Func<bool> _hasMoreItems;
        private Func<uint, Windows.Foundation.IAsyncOperation<LoadMoreItemsResult>> _loadMoreItems;

        public IncrementalObservableCollection(Func<bool> hasMoreItems, Func<uint, Windows.Foundation.IAsyncOperation<LoadMoreItemsResult>> loadMoreItems)
            : base()
        {
            _hasMoreItems = hasMoreItems;
            _loadMoreItems = loadMoreItems;
        }

        public bool HasMoreItems
        {
            get
            {
                return _hasMoreItems();
            }
        }

        public Windows.Foundation.IAsyncOperation<LoadMoreItemsResult> LoadMoreItemsAsync(uint count)
        {
            return _loadMoreItems(count);
        }
    }
}
