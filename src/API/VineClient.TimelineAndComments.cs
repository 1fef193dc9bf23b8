/*
 * Wraps Vine API calls for timelines, comments, likes and reposts as async methods on the partial
 * VineClient. GetTimeline, GetComments, PostComment, GetLikes and GetReposts first check
 * IsAuthenticated, build a URL from a path constant and optional query, send it through
 * CreateHttpClient, and deserialize the JSON envelope. They then return its data or throw with its
 * error text. LikePost and DeletePost only build a URL and pass it to the shared
 * EasyGetPostOrDelete helper.
 */
namespace Calsania.WinRT.API
{
    using Callisto.Controls;
    using LinqToTwitter;
    using Newtonsoft.Json;
    using System;
    using System.Net.Http;
    using System.Text;
    using System.Threading.Tasks;
    using System.Runtime.Serialization.Json;
    using System.Linq;
    using Calsania.WinRT.API.Models;

    public partial class VineClient
    {
        /// <summary>
        /// The -1 defaults, the null tag and the false flags mean "not given". The source is picked
        /// by the first matching branch: graph, then user id, then channel, then tag, then popular,
        /// then rising.
        /// </summary>
        public async Task<VineTimeline> GetTimeline(long page = -1, long size = -1, string anchor = "0", bool isChannelPopular = false, int channel = -1, long id = -1, long tail = -1, string tag = null, bool isGraph = false, bool isPopularNow = false, bool isRising = false, bool showRevines = false, bool isSinglePost = false)
        {
            if (IsAuthenticated)
            {
                var url = "";
                if (isGraph)
                {
                    url = TIMELINE_GRAPH_PATH;
                }
                else if (id != -1)
                {
                    url = TIMELINE_USERS_PATH + id;

                    // With isSinglePost the id names a single post, so the post path replaces the
                    // user path just built.
                    if (isSinglePost)
                        url = TIMELINE_POST_PATH + id;
                }
                else if (channel != -1)
                {
                    // The channel number is formatted into whichever path template
                    // isChannelPopular selects.
                    url = String.Format(isChannelPopular ? TIMELINE_CHANNEL_POPULAR_PATH : TIMELINE_CHANNEL_RECENT_PATH, channel);
                }
                else if (!string.IsNullOrEmpty(tag))
                {
                    url = TIMELINE_TAG_PATH + tag;
                }
                else if (isPopularNow)
                {
                    url = TIMELINE_POPULAR_PATH;
                }
                else if (isRising)
                {
                    url = TIMELINE_RISING_PATH;
                }

                // Paging is added only when page is set, and size and anchor go in as given. For
                // example, page=2, size=20 and anchor "0" give "?page=2&size=20&anchor=0".
                if (page != -1)
                    url += String.Format("?page={0}&size={1}&anchor={2}", page, size, anchor);

                // The separator depends on whether the paging query already opened the query
                // string. The example above becomes "?page=2&size=20&anchor=0&reposts=0", and with
                // no page it is just "?reposts=0".
                if (!showRevines)
                {
                    url += page != -1 ? "&" : "?";
                    url += "reposts=0";
                }
                    
                using (var hc = CreateHttpClient())
                {
                    HttpResponseMessage response = await hc.GetAsync(url);

                    string result = await response.Content.ReadAsStringAsync();
                    // Success is read from the JSON body's success flag, not from the HTTP status.
                    VineTimelineResponse model = JsonConvert.DeserializeObject<VineTimelineResponse>(result);
                    if (model.success)
                        return model.data;
                    else
                        throw new Exception(model.error);
                }
            }

            // Reached only when IsAuthenticated is false, because every authenticated path returns
            // or throws inside the block.
            throw new Exception("Unauthenticated user.");
        }

        public async Task<Comments> GetComments(long id, long page = -1, long size = -1, long? anchor = -1)
        {
            if (IsAuthenticated)
            {
                var url = String.Format(POST_COMMENT_PATH, id);

                // Paging needs both a page and an anchor that is not -1. A null anchor also passes
                // and is formatted as an empty value, giving "anchor=".
                if (page != -1)
                {
                    if (anchor != -1 || !anchor.HasValue)
                        url += String.Format("?page={0}&size={1}&anchor={2}", page, size, anchor);
                }

                using (var hc = CreateHttpClient())
                {
                    HttpResponseMessage response = await hc.GetAsync(url);

                    string result = await response.Content.ReadAsStringAsync();
                    CommentResponse model = await JsonConvert.DeserializeObjectAsync<CommentResponse>(result);
                    if (model.success)
                    {
                        model.data.records.Reverse();
                        return model.data;
                    }
                    else
                        throw new Exception(model.error);
                }
            }

            throw new Exception("Unauthenticated user.");
        }

        public async Task<long> PostComment(string id, VinePostCommentRequest comment)
        {
            // The URL is built before the authentication check, but it is used only when the user
            // is authenticated.
            var url = String.Format(POST_COMMENT_PATH, id);

            if (IsAuthenticated)
            {
                string text = "";
                using (var hc = CreateHttpClient())
                {
                    // The comment is sent as a UTF-8 JSON body, and only the new comment's id is
                    // taken from the reply.
                    text = await Newtonsoft.Json.JsonConvert.SerializeObjectAsync(comment);

                    var response = await hc.PostAsync(url, new StringContent(text, Encoding.UTF8, "application/json"));
                    var result = await response.Content.ReadAsStringAsync();

                    PostCommentResponse model = await Newtonsoft.Json.JsonConvert.DeserializeObjectAsync<PostCommentResponse>(result);
                    if (!model.success)
                        throw new Exception(model.error);
                    else
                        return model.data.commentId;
                }
            }
            else
                throw new Exception("Unauthenticated user.");
        }
        public async Task<Users> GetLikes(string id, long page = -1, long size = -1, long? anchor = -1)
        {
            if (IsAuthenticated)
            {
                var url = String.Format(POST_LIKE_PATH, id);

                // With a null anchor, the lifted comparison anchor != -1 is true. So page=1 with a
                // null anchor still adds paging with an empty anchor value.
                if (page != -1 && anchor != -1)
                {
                    url += String.Format("?page={0}&size={1}&anchor={2}", page, size, anchor);
                }

                using (var hc = CreateHttpClient())
                {
                    HttpResponseMessage response = await hc.GetAsync(url);

                    string result = await response.Content.ReadAsStringAsync();
                    UsersResponse model = await JsonConvert.DeserializeObjectAsync<UsersResponse>(result);
                    if (model.success)
                        return model.data;
                    else
                        throw new Exception(model.error);
                }
            }

            throw new Exception("Unauthenticated user.");
        }

        /// <summary>
        /// isDislike is passed unchanged as the helper's third flag. The second flag is fixed at
        /// true here, unlike in DeletePost.
        /// </summary>
        public async Task LikePost(string id, bool isDislike = false)
        {
            var url = String.Format(POST_LIKE_PATH, id);
            await EasyGetPostOrDelete(url, true, isDislike);
        }

        public async Task<Users> GetReposts(string id, long page = -1, long size = -1, long? anchor = -1)
        {
            if (IsAuthenticated)
            {
                var url = String.Format(POST_REPOSTS_PATH, id);

                // This uses the same paging rule as GetLikes: a page must be given and the anchor
                // must not be -1.
                if (page != -1 && anchor != -1)
                {
                    url += String.Format("?page={0}&size={1}&anchor={2}", page, size, anchor);
                }

                using (var hc = CreateHttpClient())
                {
                    HttpResponseMessage response = await hc.GetAsync(url);

                    string result = await response.Content.ReadAsStringAsync();
                    UsersResponse model = await JsonConvert.DeserializeObjectAsync<UsersResponse>(result);
                    if (model.success)
                        return model.data;
                    else
                        throw new Exception(model.error);
                }
            }

            throw new Exception("Unauthenticated user.");
        }
        public async Task DeletePost(long id)
        {
            // The numeric id is appended directly to POST_PATH, and the helper is called with
            // flags false and true.
            var url = POST_PATH + id;
            await EasyGetPostOrDelete(url, false, true);
        }
    }
}
