/*
 * Sends search, void, editions and new-post requests from the partial VineClient to the Vine HTTP
 * API. Each call uses a fresh client from CreateHttpClient, reads the body as a string and
 * deserializes it with Json.NET into a response wrapper. The wrapper's success flag decides
 * whether the method returns its data or throws an Exception carrying the error text. The searches
 * require IsAuthenticated and add paging only when page is not -1; FetchEditionsAsync puts the
 * normal edition first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Windows.Security.Credentials;
using Windows.Storage;
using Calsania.WinRT.API.Authentication;
using Calsania.WinRT.API.Models;
using Calsania.WinRT.API.Util;
using Newtonsoft.Json;

#pragma warning disable 1591

// Disable missing documentation warning

namespace Calsania.WinRT.API
{
    public partial class VineClient
    {
        public async Task<UserSearch> SearchUsersAsync(string query, int page = -1, long? anchor = null, int size = 20)
        {
            if (!IsAuthenticated)
                throw new Exception("Unauthenticated user.");

            // The query is URL-encoded so spaces and symbols survive in the path, e.g. "cat
            // videos" becomes "cat+videos".
            var path = SEARCH_USER_PATH + WebUtility.UrlEncode(query);
            // Paging is added only when a page is given. A null anchor formats as empty text, so
            // page 2 with defaults gives "?page=2&size=20&anchor=".
            if (page != -1)
                path += string.Format("?page={0}&size={1}&anchor={2}", page, size, anchor);

            using (var client = CreateHttpClient())
            {
                // The HTTP status code is not checked, so error responses still go through
                // deserialization and the success flag.
                var response = await client.GetAsync(path);
                var responseString = await response.Content.ReadAsStringAsync();

                // Only JsonException is caught. The Exception thrown below for an unsuccessful
                // response is not a JsonException, so it still reaches the caller.
                try
                {
                    var vineApiResponse = await JsonConvert.DeserializeObjectAsync<UserSearchResponse>(responseString);
                    if (vineApiResponse.success)
                        return vineApiResponse.data;

                    throw new Exception(vineApiResponse.error);

                }
                catch (JsonException)
                {
                    // An unparseable body yields an empty record list rather than an error, so
                    // callers can iterate the result without a null check.
                    return new UserSearch()
                    {
                        records = new List<UserRecord>()
                    };
                }
            }
        }

        public async Task<TagSearch> SearchTagsAsync(string query, int page = -1, long? anchor = null, int size = 20)
        {
            if (!IsAuthenticated)
                throw new Exception("Unauthenticated user.");

            var path = SEARCH_TAGS_PATH + WebUtility.UrlEncode(query);
            if (page != -1)
                path += string.Format("?page={0}&size={1}&anchor={2}", page, size, anchor);

            using (var client = CreateHttpClient())
            {
                var response = await client.GetAsync(path);
                var responseString = await response.Content.ReadAsStringAsync();

                try
                {
                    // This follows the same flow as SearchUsersAsync, but deserializes into tag
                    // records.
                    var vineApiResponse = await JsonConvert.DeserializeObjectAsync<TagSearchResponse>(responseString);
                    if (vineApiResponse.success)
                        return vineApiResponse.data;

                    throw new Exception(vineApiResponse.error);

                }
                catch (JsonException)
                {
                    // As with users, an unparseable body gives an empty tag list.
                    return new TagSearch()
                    {
                        records = new List<TagRecord>()
                    };
                }
            }
        }

        /// <summary>
        /// Call any of the void endpoints via this method
        /// </summary>
        /// <param name="url">Url path</param>
        /// <param name="isPost">True if POST</param>
        /// <param name="isDelete">True if DELETE</param>
        private async Task GenericVoidCall(string url, bool isPost, bool isDelete)
        {
            using (var client = CreateHttpClient())
            {
                HttpResponseMessage response = null;

                // DELETE wins when both flags are true. With neither flag set, the call is a GET.
                if (isDelete)
                    response = await client.DeleteAsync(url);
                else if (isPost)
                    response = await client.PostAsync(url, null);
                else
                    response = await client.GetAsync(url);

                var responseString = await response.Content.ReadAsStringAsync();

                // Unlike the searches, a malformed body is not caught here, so the JsonException
                // propagates.
                var vineApiResponse = await JsonConvert.DeserializeObjectAsync<BaseResponse>(responseString);
                if (!vineApiResponse.success)
                    throw new Exception(vineApiResponse.error);
            }
        }

        public async Task<List<Edition>> FetchEditionsAsync()
        {
            using (var client = CreateHttpClient())
            {
                var response = await client.GetAsync(EDITIONS_PATH);
                var responseString = await response.Content.ReadAsStringAsync();

                var vineApiResponse = await JsonConvert.DeserializeObjectAsync<EditionResponse>(responseString);
                if (vineApiResponse.success)
                {
                    // First throws InvalidOperationException if no edition matches NORMAL_EDITION.
                    // Only the matched edition gets isCurrent set here.
                    var edition = vineApiResponse.data.First(e => e.expectedSignupVersion == NORMAL_EDITION);
                    edition.isCurrent = true;
                    // Removing and reinserting moves the match to the front, e.g. [A, B, N]
                    // becomes [N, A, B], while the others keep their order.
                    vineApiResponse.data.Remove(edition);
                    vineApiResponse.data.Insert(0, edition);

                    return vineApiResponse.data;
                }

                throw new Exception(vineApiResponse.error);
            }
        }

        public async Task<long> CreatePost(string description, string vidUrl = null, string thumbUrl = null, bool? postToFacebook = null, bool? postToTwitter = null)
        {
            using (var client = CreateHttpClient())
            {
                // The request takes the user key, latitude and venue from stored settings. Length
                // is fixed at 30. Null sharing flags default to true.
                var postRequest = new NewPostRequest()
                {
                    authorization = _settings.Get("userKey"),
                    description = description,
                    length = 30,
                    lat = _settings.Get("userLocationLat"),
                    venue = _settings.Get("userVenue"),
                    entities = new List<Entity>(),
                    thumbnailUrl = thumbUrl,
                    videoUrl = vidUrl,
                    initFacebook = postToFacebook ?? true,
                    initTwitter = postToTwitter ?? true,
                    vanityUrlEnabled = true
                };

                // The request is serialized to JSON and posted as a UTF-8 application/json body.
                var response = await client.PostAsync(NEW_POST_PATH, new StringContent(await JsonConvert.SerializeObjectAsync(postRequest), System.Text.Encoding.UTF8, "application/json"));
                var responseString = await response.Content.ReadAsStringAsync();

                var vineApiResponse = await JsonConvert.DeserializeObjectAsync<NewPostResponse>(responseString);

                if (vineApiResponse.success)
                    return vineApiResponse.data.postId;

                throw new Exception(vineApiResponse.error);
            }
        }
    }
}
