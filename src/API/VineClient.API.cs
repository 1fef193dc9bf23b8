/*
 * Wraps HTTP calls to a video-sharing service's API for editions, new posts, media upload,
 * timelines and notifications. Each method opens its own client from CreateHttpClient, disposes it
 * when done, and reads the body as JSON. A false success flag in the body becomes an Exception
 * carrying the server's error text. Four of the six methods check IsAuthenticated first, and the
 * notification methods also read CurrentVineUser for the user id. Uploading media yields two
 * upload keys, while NewPostAsync takes video and thumbnail URLs and returns the new post id.
 */
using Calsania.WinRT.API.Models;
using HtmlAgilityPack;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Windows.Data.Xml.Dom;
using Windows.Networking.PushNotifications;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Core;
using Windows.UI.Xaml.Input;

namespace Calsania.WinRT.API
{
    public partial class VineClient
    {
        //
        // EDITIONS
        //
        
        public async Task<List<Edition>> GetEditionsAsync()
        {
            // A fresh client is made per call, and the using block disposes it even when the
            // success check below throws.
            using (var http = this.CreateHttpClient())
            {
                // The status code is not checked here, so a failed request is detected only
                // through the body's success flag.
                var response = await http.GetAsync(EDITIONS_PATH);
                var json = await response.Content.ReadAsStringAsync();
                var editionResponse = await JsonConvert.DeserializeObjectAsync<EditionResponse>(json);
                if (editionResponse.success)
                {
                    var editions = editionResponse.data;
                    // First throws InvalidOperationException when no edition has IsSystemRegion
                    // set, so the response must contain the system region.
                    var current = editions.First(e => e.IsSystemRegion);
                    current.isCurrent = true;
                    // editions and editionResponse.data are the same list, so moving the current
                    // edition to index 0 reorders what is returned: [A, B(system), C] becomes [B,
                    // A, C] with B marked current.
                    editionResponse.data.Remove(current);
                    editionResponse.data.Insert(0, current);
                    return editions;
                }
                throw new Exception(editionResponse.error);
            }
        }

        //
        // NEW POST
        //

        public async Task<long> NewPostAsync(string description, string vidUrl, string thumbUrl, bool postToTwitter, bool postToFacebook)
        {
            if (this.IsAuthenticated)
            {
                using (var http = this.CreateHttpClient())
                {
                    // entities is sent as an empty list rather than null.
                    var request = new NewPostRequest
                    {
                        description = description,
                        videoUrl = vidUrl,
                        thumbnailUrl = thumbUrl,
                        postToFacebook = postToFacebook,
                        postToTwitter = postToTwitter,
                        entities = new List<Entity>()
                    };
                    var content = await JsonConvert.SerializeObjectAsync(request);
                    // Removing everything from the last slash onward posts to the parent of
                    // POST_PATH; for example, a/posts/x becomes a/posts.
                    var response = await http.PostAsync(POST_PATH.Remove(POST_PATH.LastIndexOf("/")), new StringContent(content, Encoding.UTF8, "application/json"));
                    var json = await response.Content.ReadAsStringAsync();
                    var newPostResponse = await JsonConvert.DeserializeObjectAsync<NewPostResponse>(json);
                    if (newPostResponse.success)
                    {
                        // data is read only after success is true, and its postId is the method's
                        // result.
                        return newPostResponse.data.postId;
                    }
                    throw new Exception(newPostResponse.error);
                }
            }
            throw new Exception("Unauthenticated user.");
        }

        /// <summary>
        /// Uploads the video first and then the thumbnail, each with PUT. It returns the server's
        /// X-Upload-Key values, with Key holding the video key and Value the thumbnail key.
        /// </summary>
        public async Task<KeyValuePair<string, string>> UploadPostMediaAsync(Stream video, Stream thumnail)
        {
            // Both start empty but are returned only after each upload supplied a key, because a
            // missing key throws first.
            string vhash = "", thash = "";
            using (var http = CreateHttpClient())
            {
                var vresponse = await http.PutAsync(UPLOAD_VIDEO_PATH, CreateStreamContent(video, "video/mp4"));
                // The upload key header is the only success signal checked; without it the method
                // throws before the thumbnail is sent.
                if (vresponse.Headers.Contains("X-Upload-Key"))
                {
                    vhash = vresponse.Headers.GetValues("X-Upload-Key").First();
                }
                else
                {
                    throw new Exception("Failed to upload video.");
                }
                var tresponse = await http.PutAsync(UPLOAD_THUMB_PATH, CreateStreamContent(thumnail, "image/jpeg"));
                if (tresponse.Headers.Contains("X-Upload-Key"))
                {
                    thash = tresponse.Headers.GetValues("X-Upload-Key").First();
                }
                else
                {
                    throw new Exception("Failed to upload picture.");
                }
            }
            return new KeyValuePair<string,string>(vhash, thash);
        }
        
        //
        // TIMELINES
        //

        public async Task<VineTimeline> GetTimelineAsync(
            long id, int channel, string tag, int page, int size, long? anchor, 
            bool isRising, bool isPopularNow, bool isChannelPopular, bool isGraph, 
            bool isSinglePost, bool showRevines)
        {
            if (!this.IsAuthenticated)
            {
                throw new Exception("Unauthenticated user.");
            }
            // The timeline kind is picked by precedence: graph, then id (single post or user),
            // then channel (popular or recent), then tag, popular-now and rising. A value of -1
            // marks an unused id or channel, so with id 5 and channel 3 the user timeline for 5 is
            // fetched and channel is ignored.
            string path = null;
            if (isGraph)
            {
                path = TIMELINE_GRAPH_PATH;
            }
            else if (id != -1)
            {
                if (isSinglePost)
                {
                    path = string.Format("https://api.videoservice.example/timelines/posts/{0}", id);
                }
                else
                {
                    path = string.Format("https://api.videoservice.example/timelines/users/{0}", id);
                }
            }
            else if (channel != -1)
            {
                if (isChannelPopular)
                {
                    path = string.Format(TIMELINE_CHANNEL_POPULAR_PATH, channel);
                }
                else
                {
                    path = string.Format(TIMELINE_CHANNEL_RECENT_PATH, channel);
                }
            }
            else if (!string.IsNullOrEmpty(tag))
            {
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
            // Nothing matched, for example when every flag is false, id and channel are -1 and tag
            // is empty.
            if (string.IsNullOrEmpty(path))
            {
                throw new Exception("Invalid timeline parameters.");
            }
            // Collects the optional query parts, and a page of -1 drops size along with it. For
            // example, page 2, size 20, no anchor and showRevines false give
            // ?page=2&size=20&reposts=0.
            var optionals = new List<string>();
            if (page != -1)
            {
                optionals.Add(string.Format("page={0}&size={1}", page, size));
            }
            if (anchor != null)
            {
                optionals.Add(string.Format("anchor={0}", anchor.Value));
            }
            if (!showRevines)
            {
                optionals.Add("reposts=0");
            }
            if (optionals.Count > 0)
            {
                path += "?" + string.Join("&", optionals);
            }
            using (var http = this.CreateHttpClient())
            {
                var response = await http.GetAsync(path);
                var json = await response.Content.ReadAsStringAsync();
                // Rewrites null repost ids as 0 in the raw text before deserializing. It matches
                // only the compact form with no space after the colon.
                json = json.Replace("\"myRepostId\":null", "\"myRepostId\":0");
                json = json.Replace("\"repostId\":null", "\"repostId\":0");
                VineTimelineResponse vineTimelineResponse;
                // Only JsonSerializationException is wrapped, with its message and the raw JSON
                // appended; other exceptions from parsing pass through as they are.
                try
                {
                    vineTimelineResponse = JsonConvert.DeserializeObject<VineTimelineResponse>(json);
                }
                catch (JsonSerializationException e)
                {
                    throw new Exception("Timeline JSON deserialization failed.\n\n" + e.Message + "\n\nJSON:\n" + json);
                }
                // DeserializeObject yields null when the body is the literal null, which this case
                // covers.
                if (vineTimelineResponse == null)
                {
                    throw new Exception("Timeline response was null.");
                }
                if (!vineTimelineResponse.success)
                {
                    // Falls back to a fixed message when the server sends no error text.
                    throw new Exception(vineTimelineResponse.error ?? "Unknown API error.");
                }
                return vineTimelineResponse.data;
            }
        }
        
        //
        // NOFIFICATIONS
        //

        public async Task<Notifications> GetNotificationsAsync(int page, int size, long anchor)
        {
            if (!this.IsAuthenticated)
            {
                throw new Exception("Unauthenticated user.");
            }
            using (var http = this.CreateHttpClient())
            {
                var uri = string.Format("https://api.videoservice.example/users/{0}/notifications", this.CurrentVineUser.userId);
                // Paging is added only when both page and anchor are set. With just one of them no
                // query is sent, and size is ignored.
                if (page != -1 && anchor != -1)
                {
                    uri += string.Format("?page={0}&size={1}&anchor={2}", page, size, anchor);
                }
                var response = await http.GetAsync(uri);
                // Unlike the other calls, a non-success status throws HttpRequestException before
                // the body is parsed.
                response.EnsureSuccessStatusCode();
                var content = await response.Content.ReadAsStringAsync();
                var json = JObject.Parse(content);
                // Walks every property in the tree and sets any null postId to 0, at any depth and
                // regardless of the body's spacing.
                foreach (var jprop in json.Descendants().OfType<JProperty>().Where(p => p.Name == "postId" && p.Value.Type == JTokenType.Null))
                {
                    jprop.Value = new JValue(0L);
                }
                var notifResponse = json.ToObject<NotificationResponse>();
                if (!notifResponse.success)
                {
                    throw new Exception(notifResponse.error);
                }
                if (notifResponse.data.records != null)
                {
                    foreach (var n in notifResponse.data.records)
                    {
                        if (n.entities != null && n.entities.Count > 0)
                        {
                            if (n.entities[0].range != null)
                            {
                                // Appends -1 to the range of the first entity only, so [3, 10]
                                // becomes [3, 10, -1]. Later entities of the same record are left
                                // unchanged.
                                n.entities[0].range.Add(-1);
                            }
                        }
                    }
                }
                return notifResponse.data;
            }
        }

        /// <summary>
        /// Sends the same request and does the same post-processing as GetNotificationsAsync. The
        /// difference is that null postId values are replaced by text substitution, which matches
        /// only the compact form "postId":null.
        /// </summary>
        public async Task<Notifications> GetNotificationsAsyncWinRT(int page, int size, long anchor)
        {
            if (!this.IsAuthenticated)
            {
                throw new Exception("Unauthenticated user.");
            }
            using (var http = this.CreateHttpClient())
            {
                var uri = string.Format("https://api.videoservice.example/users/{0}/notifications", this.CurrentVineUser.userId);
                if (page != -1 && anchor != -1)
                {
                    uri += string.Format("?page={0}&size={1}&anchor={2}", page, size, anchor);
                }
                var response = await http.GetAsync(uri);
                response.EnsureSuccessStatusCode();
                var content = await response.Content.ReadAsStringAsync();
                content = content.Replace("\"postId\":null", "\"postId\":0");
                var notifResponse = JObject.Parse(content).ToObject<NotificationResponse>();
                if (!notifResponse.success)
                {
                    throw new Exception(notifResponse.error);
                }
                if (notifResponse.data.records != null)
                {
                    foreach (var n in notifResponse.data.records)
                    {
                        if (n.entities != null && n.entities.Count > 0)
                        {
                            if (n.entities[0].range != null)
                            {
                                n.entities[0].range.Add(-1);
                            }
                        }
                    }
                }
                return notifResponse.data;
            }
        }
    }
}
