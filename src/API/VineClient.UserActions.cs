/*
 * Implements user actions against the API for an authenticated user: reading the
 * pending-notification count, follower and following lists and notifications, toggling follow,
 * block and repost-follow, reporting a user, and uploading an avatar. Each read checks
 * IsAuthenticated, builds a URL from a path constant, sends a GET on a new HttpClient from
 * CreateHttpClient that the using block disposes, and deserializes a response with success, data
 * and error. It returns data on success and otherwise throws with the server's error text. Write
 * actions format their URL and pass it to EasyGetPostOrDelete.
 */
using Calsania.WinRT.API.Models;
using Calsania.WinRT.Common;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Calsania.WinRT.API
{
    public partial class VineClient
    {
        #region pending notifications
        /// <summary>
        /// The path is filled with CurrentVineUser.userId rather than an argument, so it always
        /// reports the signed-in user's count.
        /// </summary>
        public async Task<int> GetPendingNotifications()
        {
            if (IsAuthenticated)
            {
                using (var http = CreateHttpClient())
                {
                    var response = await http.GetAsync(string.Format(USERS_PENDING_NOTIFICATIONS_PATH, CurrentVineUser.userId));
                    var json = await response.Content.ReadAsStringAsync();
                    var responseObj = await JsonConvert.DeserializeObjectAsync<PendingNotificationResponse>(json);
                    // The HTTP status code is never read; failure is detected only through the
                    // deserialized success flag.
                    if (responseObj.success)
                        return responseObj.data.Value;
                    else
                        throw new Exception(responseObj.error);
                }
            }

            // Reached only when IsAuthenticated is false, because the authenticated branch always
            // returns or throws.
            throw new Exception("Unauthenticated user.");
        }
        #endregion

        #region user
        public async Task<Models.Users> GetUserFollowers(long id, int page = -1, long anchor = -1, int size = 20)
        {
            if (IsAuthenticated)
            {
                var url = string.Format(USERS_FOLLOWERS_PATH, id);
                // Paging is added only when both page and anchor are not -1; for example, page=2
                // with anchor=-1 sends the bare URL, and size is then unused.
                if (page != -1 && anchor != -1)
                    url += string.Format("?page={0}&size={1}&anchor={2}", page, size, anchor);
                using (var http = CreateHttpClient())
                {
                    var response = await http.GetAsync(url);
                    var json = await response.Content.ReadAsStringAsync();
                    var responseObj = await JsonConvert.DeserializeObjectAsync<UsersResponse>(json);

                    if (responseObj.success)
                        return responseObj.data;
                    else
                        throw new Exception(responseObj.error);
                }
            }

            throw new Exception("Unauthenticated user.");
        }

        /// <summary>
        /// Matches GetUserFollowers except for the path constant, including the paging rule.
        /// </summary>
        public async Task<Models.Users> GetUserFollowing(long id, int page = -1, long anchor = -1, int size = 20)
        {
            if (IsAuthenticated)
            {
                var url = string.Format(USERS_FOLLOWING_PATH, id);
                if (page != -1 && anchor != -1)
                    url += string.Format("?page={0}&size={1}&anchor={2}", page, size, anchor);
                using (var http = CreateHttpClient())
                {
                    var response = await http.GetAsync(url);
                    var json = await response.Content.ReadAsStringAsync();
                    var responseObj = await JsonConvert.DeserializeObjectAsync<UsersResponse>(json);

                    if (responseObj.success)
                        return responseObj.data;
                    else
                        throw new Exception(responseObj.error);
                }
            }

            throw new Exception("Unauthenticated user.");
        }

        public async Task FollowUser(long id, bool isUnfollow)
        {
            // Following and unfollowing use the same followers path as GetUserFollowers;
            // isUnfollow is passed as the third argument to EasyGetPostOrDelete.
            var url = string.Format(USERS_FOLLOWERS_PATH, id);
            await EasyGetPostOrDelete(url, true, isUnfollow);
        }

        public async Task BlockUser(long id, long blockedUserId, bool isUnblock)
        {
            // The path takes two ids, the acting user's id and the id of the user being blocked or
            // unblocked.
            var url = string.Format(USERS_BLOCK_PATH, id, blockedUserId);
            await EasyGetPostOrDelete(url, true, isUnblock);
        }

        public async Task ReportUser(long id)
        {
            var url = string.Format(USERS_REPORT_PATH, id);
            // Reporting has no undo here, so the third argument is fixed at false.
            await EasyGetPostOrDelete(url, true, false);
        }

        public async Task RepostFollow(long id, bool isUnfollow)
        {
            var url = string.Format(USERS_REPOST_FOLLOW, id);
            await EasyGetPostOrDelete(url, true, isUnfollow);
        }
        #endregion

        #region notifications
        /// <summary>
        /// Unlike the user list calls, the default size comes from the NOTIFICATIONS_SIZE constant.
        /// </summary>
        public async Task<Notifications> GetUserNotifications(int page = -1, long anchor = -1, int size = NOTIFICATIONS_SIZE)
        {
            if (IsAuthenticated)
            {
                var url = BASE_API_ENDPOINT + "/notifications";
                // The query always carries ia=true; for example, page=1 with anchor=500 gives
                // "?ia=true&page=1&size=<size>&anchor=500".
                if (page != -1 && anchor != -1)
                    url += string.Format("?ia=true&page={0}&size={1}&anchor={2}", page, size, anchor);
                else
                    url += "?ia=true";
                using (var http = CreateHttpClient())
                {
                    var response = await http.GetAsync(url);
                    var json = await response.Content.ReadAsStringAsync();
                    var responseObj = await JsonConvert.DeserializeObjectAsync<NotificationResponse>(json);

                    if (responseObj.success)
                        return responseObj.data;
                    else
                        throw new Exception(responseObj.error);
                }
            }

            throw new Exception("Unauthenticated user.");
        }
        #endregion

        #region media
        /// <summary>
        /// There is no IsAuthenticated check here, and the stream is always sent with the
        /// image/jpeg content type.
        /// </summary>
        internal async Task<string> PostUploadAvatar(Stream stream)
        {
            using (var http = CreateHttpClient())
            {
                var response = await http.PutAsync(UPLOAD_AVATAR_PATH, CreateStreamContent(stream, "image/jpeg"));
                // The first X-Upload-Key header value is the result; if the header is missing, the
                // call throws whatever the response status is.
                if (response.Headers.Contains("X-Upload-Key"))
                    return response.Headers.GetValues("X-Upload-Key").First();
                else
                    throw new Exception("Failed to upload avatar picture.");
            }
        }
        #endregion
    }
}
