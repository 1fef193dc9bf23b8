using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Storage.Streams;

namespace Calsania.WinRT.API
{
    public partial class VineClient
    {

        /// <summary>
        /// Post or delete a like
        /// </summary>
        /// <param name="id">Post Id</param>
        /// <param name="isDislike">true to delete the like.</param>
        /// <returns></returns>
        public async Task PostLike(long id, bool isDislike = false)
        {
            // POST_LIKE_PATH takes the post id as its only placeholder. The same path is read back
            // by GetPostLikes.
            string url = string.Format(POST_LIKE_PATH, id);
            await EasyGetPostOrDelete(url, true, isDislike);
        }


        /// <summary>
        /// Get a users who like a post.
        /// </summary>
        /// <param name="id">Post Id</param>
        /// <param name="page">Page for the next, prev, and additional results.</param>
        /// <param name="anchor">ID of the results. Required for page based pagination.</param>
        /// <param name="size">Amount of results to return. Capped at 50.</param>
        /// <returns></returns>
        public async Task<Models.Users> GetPostLikes(long id, int page = -1, long anchor = -1, int size = 20)
        {
            // Fails before any request is made when no user is signed in. The caller gets a plain
            // Exception, not an HTTP error.
            if (!IsAuthenticated) throw new Exception("Unauthenticated user.");
            string url = string.Format(POST_LIKE_PATH, id);
            // The paging query is added only when both page and anchor are set. If either is left
            // at -1, the server's default page is requested and size is not sent at all.
            if (page != -1 && anchor != -1)
                url += string.Format("?page={0}&size={1}&anchor={2}", page, size, anchor);
            using (var client = CreateHttpClient())
            {
                var response = await client.GetAsync(url);
                var jsonResult = await response.Content.ReadAsStringAsync();
                // The body is parsed whatever the HTTP status. Failure is detected only from the
                // success flag, and its error text becomes the exception message.
                var vineResponse = await JsonConvert.DeserializeObjectAsync<Models.UsersResponse>(jsonResult);
                if (vineResponse.success)
                    return vineResponse.data;
                else
                    throw new Exception(vineResponse.error);
            }
        }


        /// <summary>
        /// Get a users who repost a post.
        /// </summary>
        /// <param name="id">Post Id</param>
        /// <param name="page">Page for the next, prev, and additional results.</param>
        /// <param name="anchor">ID of the results. Required for page based pagination.</param>
        /// <param name="size">Amount of results to return. Capped at 50.</param>
        /// <returns></returns>
        public async Task<Models.Users> GetPostReposts(long id, int page = -1, long anchor = -1, int size = 20)
        {
            if (!IsAuthenticated) throw new Exception("Unauthenticated user.");
            string url = string.Format(POST_REPOSTS_PATH, id);
            // Same paging rule as GetPostLikes: size is sent only together with page and anchor.
            if (page != -1 && anchor != -1)
                url += string.Format("?page={0}&size={1}&anchor={2}", page, size, anchor);
            using (var client = CreateHttpClient())
            {
                var response = await client.GetAsync(url);
                var jsonResult = await response.Content.ReadAsStringAsync();
                var vineResponse = await JsonConvert.DeserializeObjectAsync<Models.UsersResponse>(jsonResult);
                if (vineResponse.success)
                    return vineResponse.data;
                else
                    throw new Exception(vineResponse.error);
            }
        }

        /// <summary>
        /// Report a post.
        /// </summary>
        /// <param name="id">Post Id</param>
        /// <returns></returns>
        public async Task ReportPost(long id)
        {
            string url = string.Format(POST_REPORT_PATH, id);
            // A report is a POST with an empty body and returns nothing.
            await EasyGetPostOrDelete(url, true, false);
        }

        /// <summary>
        /// Share a post to Facebook or Twitter.
        /// </summary>
        /// <param name="id">Post Id</param>
        /// <param name="isFbook">true to share to fbook, false to share to twt.</param>
        /// <param name="message">Message to post.</param>
        /// <returns></returns>
        public async Task SharePost(long id, string message, bool isFbook)
        {
            if (!IsAuthenticated) throw new Exception("Unauthenticated user.");
            var url = "";
            // isFbook only picks which path template is filled with the post id. false always
            // selects the other network.
            if (isFbook)
                url = POST_SHARE_FBOOK_PATH;
            else
                url = POST_SHARE_TWT_PATH;
            url = string.Format(url, id);

            // The message is the only form field sent.
            var body = new Dictionary<string, string>()
            {
               {"message", message}
            };

            using (var client = CreateHttpClient())
            {
                var response = await client.PostAsync(url, new FormUrlEncodedContent(body));
                var jsonResult = await response.Content.ReadAsStringAsync();
                var vineResponse = await JsonConvert.DeserializeObjectAsync<Models.BaseResponse>(jsonResult);
                // Only the success flag is checked, and no response data is returned to the
                // caller.
                if (!vineResponse.success)
                    throw new Exception(vineResponse.error);
            }
        }

        /// <summary>
        /// Search a user
        /// </summary>
        /// <param name="query">Search query</param>
        /// <param name="page">Page for the next, prev, and additional results.</param>
        /// <param name="anchor">ID of the results. Required for page based pagination.</param>
        /// <param name="size">Amount of results to return. Capped at 50.</param>
        /// <returns></returns>
        public async Task<Models.UserSearch> SearchUsers(string query, int page = 1, long? anchor = null, int size = 50)
        {
            if (!IsAuthenticated) throw new Exception("Unauthenticated user.");
            // The query is escaped so that spaces or slashes stay inside one URL segment. Unlike
            // the like and repost listings, page and size are always formatted in.
            var url = string.Format(SEARCH_PATH, Uri.EscapeDataString(query), page, size);
            // The anchor is appended only when one is given.
            if (anchor.HasValue)
                url += "&anchor=" + anchor;
            using (var client = CreateHttpClient())
            {
                var response = await client.GetAsync(url);
                var jsonResult = await response.Content.ReadAsStringAsync();
                var sr = await JsonConvert.DeserializeObjectAsync<Models.UserSearchResponse>(jsonResult);
                if (sr.success)
                    return sr.data;
                else
                    throw new Exception(sr.error);
            }
        }
    }
}
