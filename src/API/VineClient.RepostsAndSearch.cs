using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Net;
using Newtonsoft.Json;
#if WINDOWS_APP
using Calsania.WinRT.API.Models;
#elif WINDOWS_PHONE_APP
using Calsania.WP81.API.Models;
#else
using Calsania.API.Models;
#endif

#if WINDOWS_APP
namespace Calsania.WinRT.API
#elif WINDOWS_PHONE_APP
namespace Calsania.WP81.API
#else
namespace Calsania.API
#endif
{
    /// <summary>
    /// Client of the Vine service.
    /// </summary>
    public partial class VineClient
    {
        #region Fetching.

        /// <summary>
        /// Reposts a vine, or deletes an existing repost.
        /// </summary>
        /// <param name="id">Id of the vine.</param>
        /// <param name="repostId">Id of the repost to delete, or 0 to create a repost.</param>
        /// <returns>Repost Id, or 0 when a repost was deleted.</returns>
        public async Task<long> PostRepost(long id, long repostId = 0)
        {
            if (IsAuthenticated)
            {
                string path = string.Format(POST_REPOST_PATH, id);

                using (HttpClient client = CreateHttpClient())
                {
                    HttpResponseMessage response;

                    if (repostId != 0)
                    {
                        response = await client.DeleteAsync(path + "/" + repostId);
                    }
                    else
                    {
                        response = await client.PostAsync(path, null);
                    }

                    string result = await response.Content.ReadAsStringAsync();
                    RevineResponse resultCast = await JsonConvert.DeserializeObjectAsync<RevineResponse>(result);

                    if (!resultCast.success)
                    {
                        throw new Exception(resultCast.error);
                    }

                    if (repostId != 0)
                    {
                        return 0;
                    }

                    return resultCast.data.repostId;
                }
            }
            else
            {
                throw new Exception("Unauthenticated user.");
            }
        }

        /// <summary>
        /// Reports post.
        /// </summary>
        /// <param name="id">Id of post.</param>
        public async Task PostReport(long id)
        {
            string path = string.Format(POST_REPORT_PATH, id);

            await EasyGetPostOrDelete(path, true, false);
        }

        /// <summary>
        /// Shares a repost.
        /// </summary>
        /// <param name="id">Id of the repost.</param>
        /// <param name="isFbook">True if share service is Facebook, else false.</param>
        /// <param name="message">Sharing message.</param>
        public async Task PostShare(long id, bool isFbook, string message)
        {
            if (IsAuthenticated)
            {
                string path = "";

                if (isFbook)
                {
                    path = POST_SHARE_FBOOK_PATH;
                }
                else
                {
                    path = POST_SHARE_TWT_PATH;
                }

                path = string.Format(path, id);

                Dictionary<string, string> content = new Dictionary<string, string>();
                content.Add("message", message);

                using (HttpClient client = CreateHttpClient())
                {
                    HttpResponseMessage response = await client.PostAsync(path, new FormUrlEncodedContent(content));

                    string result = await response.Content.ReadAsStringAsync();
                    BaseResponse resultCast = await JsonConvert.DeserializeObjectAsync<BaseResponse>(result);

                    if (!resultCast.success)
                    {
                        throw new Exception(resultCast.error);
                    }
                }
            }
            else
            {
                throw new Exception("Unauthenticated user.");
            }
        }
        #endregion Fetching.

        #region Search.

        /// <summary>
        /// Searches for a user.
        /// </summary>
        /// <param name="query">Query.</param>
        /// <param name="page">Page.</param>
        /// <param name="size">Size.</param>
        /// <param name="anchor">Anchor.</param>
        /// <returns>Result.</returns>
        public async Task<UserSearch> GetUser(string query, int page = -1, int size = 10, int anchor = 0)
        {
            if (IsAuthenticated)
            {
                string path = SEARCH_USER_PATH + WebUtility.UrlEncode(query);

                if (page != -1)
                {
                    path += string.Format("?page={0}&size={1}&anchor={2}", page, size, anchor);
                }

                using (HttpClient client = CreateHttpClient())
                {
                    HttpResponseMessage response = await client.GetAsync(path);

                    string result = await response.Content.ReadAsStringAsync();

                    try
                    {
                        UserSearchResponse resultCast = await JsonConvert.DeserializeObjectAsync<UserSearchResponse>(result);

                        if (!resultCast.success)
                        {
                            throw new Exception(resultCast.error);
                        }

                        return resultCast.data;
                    }
                    catch (Newtonsoft.Json.JsonException)
                    {
                        UserSearch def = new UserSearch();
                        def.records = new List<UserRecord>();

                        return def;
                    }
                }
            }
            else
            {
                throw new Exception("Unauthenticated user.");
            }
        }

        /// <summary>
        /// Searches for a tag.
        /// </summary>
        /// <param name="query">Query.</param>
        /// <param name="page">Page.</param>
        /// <param name="size">Size.</param>
        /// <param name="anchor">Anchor.</param>
        /// <returns>Result.</returns>
        public async Task<TagSearch> GetTag(string query, int page = -1, int size = 10, int anchor = 0)
        {
            if (IsAuthenticated)
            {
                string path = SEARCH_TAGS_PATH + WebUtility.UrlEncode(query);

                if (page != -1)
                {
                    path += string.Format("?page={0}&size={1}&anchor={2}", page, size, anchor);
                }

                using (HttpClient client = CreateHttpClient())
                {
                    HttpResponseMessage response = await client.GetAsync(path);

                    string result = await response.Content.ReadAsStringAsync();

                    try
                    {
                        TagSearchResponse resultCast = await JsonConvert.DeserializeObjectAsync<TagSearchResponse>(result);

                        if (!resultCast.success)
                        {
                            throw new Exception(resultCast.error);
                        }

                        return resultCast.data;
                    }
                    catch (Newtonsoft.Json.JsonException)
                    {
                        TagSearch def = new TagSearch();
                        def.records = new List<TagRecord>();

                        return def;
                    }
                }
            }
            else
            {
                throw new Exception("Unauthenticated user.");
            }
        }
        #endregion Search.

        async Task EasyGetPostOrDelete(string url, bool isPost = false, bool isDelete = false)
        {
            using (HttpClient client = CreateHttpClient())
            {
                HttpResponseMessage response;

                if (isDelete)
                {
                    response = await client.DeleteAsync(url);
                }
                else if (isPost)
                {
                    response = await client.PostAsync(url, null);
                }
                else
                {
                    response = await client.GetAsync(url);
                }


                string result = await response.Content.ReadAsStringAsync();
                BaseResponse resultCast = await JsonConvert.DeserializeObjectAsync<BaseResponse>(result);

                if (!resultCast.success)
                {
                    throw new Exception(resultCast.error);
                }
            }
        }
    }
}
