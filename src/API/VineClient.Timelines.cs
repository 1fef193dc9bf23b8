using Calsania.WinRT.API.Models;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Calsania.WinRT.API
{
    public partial class VineClient
    {
        #region Fetch Requests
        /// <summary>
        /// Get a specific timeline of Vine posts. Pass true to the isGraph parameter to get your followed time, or supply an Id for a user to get their time,
        /// tag, or similar, etc. All three of these timelines return the posts you asked for in vine.data.records. If you want more additional data
        /// that isn't here, chances are you're wanting a post's VineTimeline. Pass true for isSinglePost to do so. All parameters are optional save for 
        /// either isGraph you supply a valid id of a user. Just the id alone gets a user's timeline.
        /// </summary>
        /// <param name="id">The id of the user that you want to get the timeline of. Leave out id and set isGraph to true to get a followed user's timeline.</param> 
        /// <param name="channel">The id of the channel that you want to get the timeline of. Leave set channel to 0 and provide 
        /// the tag if you would like to do it that way.</param>
        /// <param name="tag">The tag that you want to get the timeline of. Leave tag empty but channel set if you want to do it that way.</param>
        /// <param name="isSinglePost">Set this to TRUE if the id you supplied is of a specific post.</param>
        /// <param name="isPopularNow">A timeline of what's popular on Vine-right now.</param>
        /// <param name="isRising">A timeline of what's rising on Vine. "Stuff" that's become inexplicably popular; some call it viral.</param>
        /// <param name="isGraph">Set this to TRUE to get your followed user's posts.</param>
        /// <param name="isChannelPopular">If True, returns the popular posts of the channel instead of the recent ones</param>
        /// <param name="page">What page to start at, with 0 being the first. Each item is 20 posts. Pass -1 as page to start with
        /// most recent posts, only using the anchor to define the starting point.</param>
        /// <param name="anchor">The start position to load from. Set to null to start from the most recent posts</param>
        /// <param name="size">The number of items to return</param>
        /// <param name="showRevines">Revine posts can pollute the timeline if someone revines a lot. Set this to false to clear that up.</param>
        public async Task<VineTimeline> GetTimeline(long id = -1,
            int channel = -1,
            string tag = "",
            bool isSinglePost = false,
            bool isPopularNow = false,
            bool isRising = false,
            bool isGraph = false,
            bool isChannelPopular = false,
            int page = -1,
            long? anchor = null,
            int size = TIMELINE_SIZE,
            bool showRevines = true)
        {
            if (IsAuthenticated)
            {
                // If no selector below matches, path stays empty and only the query parameters
                // added afterwards, if any, are requested.
                string path = "";
                // Setup proper path
                // path = users/id or posts/id or timeline (isGraph)
                if (isGraph)
                {
                    // The checks run in a fixed order: isGraph beats every other selector, then
                    // id, channel, tag, popular and rising.
                    path = TIMELINE_GRAPH_PATH;
                }
                else if (id != -1)
                {
                    path = TIMELINE_USERS_PATH + id;
                    // isSinglePost only takes effect when an id is given. It replaces the user
                    // path with the post path.
                    if (isSinglePost)
                    {
                        path = TIMELINE_POST_PATH + id;
                    }
                }
                else if (channel != -1)
                {
                    // The channel paths are format strings that take the channel id.
                    // isChannelPopular has no effect unless a channel is set and no earlier
                    // selector matched.
                    string main = isChannelPopular ? TIMELINE_CHANNEL_POPULAR_PATH : TIMELINE_CHANNEL_RECENT_PATH;
                    path = string.Format(main, channel);
                }
                else if (tag != "" && tag != null)
                {
                    // Empty and null tags are both treated as absent.
                    path = TIMELINE_TAG_PATH + tag;
                }
                else if (isPopularNow)
                {
                    path = TIMELINE_POPULAR_PATH;
                }
                else if (isRising)
                {
                    path = TIMELINE_RISING_PATH;
                }

                // anchor is not checked here, so a null anchor formats as an empty anchor value in
                // the query.
                if (page != -1)
                {
                    path += string.Format("?page={0}&size={1}&anchor={2}", page, size, anchor);
                }
                if (!showRevines)
                {
                    // "&" is used when the paging query has already started the query string,
                    // otherwise "?", so reposts=0 always joins correctly.
                    string join = page != -1 ? "&" : "?";
                    path += join + "reposts=0";
                }

                using (var httpClient = this.CreateHttpClient())
                {
                    var response = await httpClient.GetAsync(path);
                    string responseStr = await response.Content.ReadAsStringAsync();
                    // Unlike the other fetch calls, this one deserializes synchronously. It is
                    // still inside the using block, so the client lives until the body is read.
                    VineTimelineResponse timelineResp = JsonConvert.DeserializeObject<VineTimelineResponse>(responseStr);
                    if (timelineResp.success)
                    {
                        return timelineResp.data;
                    }
                    else
                    {
                        throw new Exception(timelineResp.error);
                    }
                }
            }
            // This is reached only when not authenticated, because every branch above either
            // returns or throws.
            throw new Exception("Unauthenticated user.");
        }
        #endregion
    }
}
