/*
 * Pages a post's comments into a collection that list controls can load incrementally. The
 * constructor seeds the paging state with -1 page and anchor and calls LoadVM, whose first run
 * only builds the collection. Fetching then happens as the bound view asks for more items: each
 * call replaces currentComments with the next page and appends its records. A later LoadVM call
 * refreshes instead, fetching from -1 again and replacing the collection's contents.
 */
using Calsania.WinRT.API;
using Calsania.WinRT.API.Models;
using Calsania.WinRT.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.UI.Xaml.Data;

namespace Calsania.WinRT.ViewModels
{
    public class CommentModel: BaseModel
    {
        public CommentModel(long postId)
        {
            // The -1 values mark the first request, so the first load asks for page -1 with anchor
            // -1.
            currentComments = new Comments { nextPage = -1, anchor = -1 };
            this.postId = postId;
            LoadVM();
        }

        public long postId { get; set; }

        public Comments currentComments { get; set; }

        public IncrementalObservableCollection<RichComment> RichComments { get; set; }

        public async Task LoadVM()
        {
            if (RichComments != null)
            {
                // Refresh path: the collection already exists, so it is cleared and refilled, and
                // the new page state feeds later incremental loads.
                this.currentComments = await App.vineClient.GetComments(this.postId, -1, -1);

                RichComments.Clear();
                List<RichComment> richComments = ToRichComments(this.currentComments.records);
                for (int i = 0; i < richComments.Count; i++)
                {
                    RichComments.Add(richComments[i]);
                }
            }
            else
            {
                // More items are reported while nextPage is non-null, and each load passes the
                // previous response's nextPage and anchor.
                this.RichComments = new IncrementalObservableCollection<RichComment>(
                hasMoreItemsImpl: () => this.currentComments.nextPage != null,
                loadMoreItemsImpl: (count) =>
                {
                    Func<Task<LoadMoreItemsResult>> loadMore = async () =>
                    {
                        IsLoading = true;

                        try
                        {
                            this.currentComments =
                                await App.vineClient.GetComments(this.postId, (int)this.currentComments.nextPage, this.currentComments.anchor);
                        }
                        catch
                        {
                            IsLoading = false;
                            // Clearing nextPage makes hasMoreItemsImpl return false, so a failed
                            // request ends paging instead of retrying.
                            this.currentComments.nextPage = null;

                            return new LoadMoreItemsResult { Count = 0 };
                        }

                        List<RichComment> richComments = ToRichComments(this.currentComments.records);
                        for (int i = 0; i < richComments.Count; i++)
                        {
                            RichComments.Add(richComments[i]);
                        }

                        IsLoading = false;

                        return new LoadMoreItemsResult
                        {
                            Count = (uint)richComments.Count
                        };
                    };
                    return loadMore().AsAsyncOperation<LoadMoreItemsResult>();
                });
            }
            
        }

        private List<RichComment> ToRichComments(List<CommentRecord> comments)
        {
            List<RichComment> richComments = new List<RichComment>();
            for (int i = 0; i < comments.Count; i++)
            {
                richComments.Add((RichComment)comments[i]);
            }

            return richComments;
        }
    }
}
