/*
 * Checks that an incremental collection asks its delegate whether more items exist and reports the
 * loader's own count, not the count requested.
 */
using System;
using System.Threading.Tasks;
using Calsania.WinRT.Models;
using Windows.UI.Xaml.Data;
using Xunit;

namespace Calsania.WinRT.Tests
{
    public class IncrementalObservableCollectionTests
    {
        [Fact]
        public async Task AsyncLoaderAddsItemsAndReportsItsCount()
        {
            bool hasMore = true;
            // Declared first so the loader lambda can add to the collection it is passed to.
            IncrementalObservableCollection<int> collection = null;
            collection = new IncrementalObservableCollection<int>(
                () => hasMore,
                async count =>
                {
                    await Task.Yield();
                    for (int i = 0; i < 3; i++)
                    {
                        collection.Add(i);
                    }
                    return new LoadMoreItemsResult { Count = 3 };
                });

            Assert.True(collection.HasMoreItems);
            LoadMoreItemsResult result = await collection.LoadMoreItemsAsync(20);
            Assert.Equal(3u, result.Count);
            Assert.Equal(3, collection.Count);
            // HasMoreItems reads the delegate again on each access, so flipping the flag changes
            // the answer.
            hasMore = false;
            Assert.False(collection.HasMoreItems);
        }
    }
}
