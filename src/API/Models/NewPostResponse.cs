/*
 * Request body for publishing a post, and the response that carries the new post's id and creation
 * time.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Calsania.WinRT.API.Models
{
    /// <summary>
    ///     /posts
    /// </summary>
    /// 

    public class NewPostRequest
    {
        public string description { get; set; }
        public string videoUrl { get; set; }
        public string thumbnailUrl { get; set; }
        public List<Entity> entities { get; set; }

        /// <summary>
        /// With NullValueHandling.Ignore, a null value drops the key from the JSON entirely, so
        /// leaving these four optional fields null sends no choice at all rather than an explicit
        /// false or null.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool? postToTwitter { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool? postToFacebook { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string foursquareVenueId { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string venueName { get; set; }
    }
    public class NewPost
    {
        public long postId { get; set; }
        public string created { get; set; }
    }

    public class NewPostResponse : BaseResponse
    {
        public NewPost data { get; set; }
    }
}
