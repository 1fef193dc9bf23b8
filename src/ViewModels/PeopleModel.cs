/*
 * Pages through a list of users for one id, either the reposts or likes of a post or the following
 * or followers of a user depending on viewerType, and exposes them as an incrementally loading
 * collection. The collection is given a has-more check that reads currentUsers.nextPage and a
 * loader that requests the next 20 users and appends them. Each response replaces currentUsers, so
 * its nextPage and anchor drive the following request. A failed request sets nextPage to null,
 * which turns the has-more check false.
 */
using System;
using System.Threading.Tasks;
using Calsania.WinRT.API;
using Calsania.WinRT.API.Models;
using Calsania.WinRT.Models;

namespace Calsania.WinRT.ViewModels
{
    public class PeopleModel : BaseModel
    {
        public PeopleModel(long postId, UsersViewerType viewerType)
        {
            // Starting with nextPage -1 makes HasValue true, so the first load runs; the -1 page
            // and anchor are passed as they are in that first request.
            currentUsers = new Users() { nextPage = -1, anchor = -1 };
            this.postId = postId;
            this.viewerType = viewerType;
            this.UserRecords = new IncrementalObservableCollection<UserRecord>(
                () => currentUsers.nextPage.HasValue,
                (count) =>
                {
                    // The loader wraps this Task-returning lambda and converts it with
                    // AsAsyncOperation, as the collection's load function expects.
                    Func<Task<Windows.UI.Xaml.Data.LoadMoreItemsResult>> load = async () => 
                    {
                        try
                        {
                            IsLoading = true;
                            // The same postId value is passed as the id for every viewer type, and
                            // each call asks for 20 users from the stored page and anchor.
                            switch (viewerType)
                            {
                                case UsersViewerType.Revines:
                                    currentUsers = await App.vineClient.GetPostReposts(postId, currentUsers.nextPage.Value, currentUsers.anchor, 20);
                                    break;
                                case UsersViewerType.Following:
                                    currentUsers = await App.vineClient.GetUserFollowing(postId, currentUsers.nextPage.Value, currentUsers.anchor, 20);
                                    break;
                                case UsersViewerType.Followers:
                                    currentUsers = await App.vineClient.GetUserFollowers(postId, currentUsers.nextPage.Value, currentUsers.anchor, 20);
                                    break;
                                case UsersViewerType.Likes:
                                    currentUsers = await App.vineClient.GetPostLikes(postId, currentUsers.nextPage.Value, currentUsers.anchor, 20);
                                    break;
                            }

                            // Records are appended in response order, and the result Count reports
                            // this page's size, for example 20 for a full page.
                            for (int i = 0; i < currentUsers.records.Count; i++)
                                this.UserRecords.Add(currentUsers.records[i]);

                            IsLoading = false;

                            return new Windows.UI.Xaml.Data.LoadMoreItemsResult { Count = (uint)currentUsers.records.Count };
                        }
                        catch
                        {
                            IsLoading = false;
                            // A null nextPage makes the has-more check false, so no further loads
                            // are attempted after a failure.
                            currentUsers.nextPage = null;

                            return new Windows.UI.Xaml.Data.LoadMoreItemsResult { Count = 0 };
                        }
                    };
                    return load().AsAsyncOperation();
                }
                );
        }

        public UsersViewerType viewerType { get; set; }
        public long postId { get; set; }
        public Users currentUsers { get; set; }
        public IncrementalObservableCollection<UserRecord> UserRecords { get; set; }
    }
}
