/*
 * Timeline data for posts: pages of VineRecord items with nested likes, reposts and comments, and
 * Entity ranges that mark mentions and links in text. VineRecord layers bindable, computed display
 * properties over the deserialized fields. RichComment is built from a CommentRecord by an
 * explicit conversion that prefixes the author as a mention, and VineRecord caches up to five of
 * these as its newest comments.
 */
using System;
using System.Collections.Generic;
using Calsania.WinRT.Models;
using Newtonsoft.Json;
using Windows.UI.Xaml;

namespace Calsania.WinRT.API.Models
{
    /// <summary>
    ///     /timelines/users/{userId}
    /// </summary>

    public class Entity
    {
        public string type { get; set; }
        /// <summary>
        /// Character range into the owning text: index 0 is the start and index 1 the end;
        /// RichComment appends a third element, -1, to mark the author mention it inserts.
        /// </summary>
        public List<int> range { get; set; }
        public string link { get; set; }
        public long id { get; set; }
        public string title { get; set; }
    }

    public class User
    {
        /// <summary>
        /// Maps the JSON key "private" to a usable C# name.
        /// </summary>
        [JsonProperty(PropertyName = "private")]
        public bool privateProfile { get; set; }
    }

    public class LikeRecord
    {
        public string username { get; set; }
        public int verified { get; set; }

        [JsonProperty(PropertyName = "avatarUrl")]
        public string jsonAvatarUrl { get; set; }

        [JsonIgnore]
        public string avatarUrl
        {
            get
            {
                if (jsonAvatarUrl.ToLower().Contains("default"))
                    return "ms-appx:///Assets/avatar_default.png";
                return jsonAvatarUrl;
            }
            set { jsonAvatarUrl = value; }
        }

        public string created { get; set; }
        public long? userId { get; set; }
        public string location { get; set; }
        public long? postId { get; set; }
        public long? likeId { get; set; }
        public User user { get; set; }
    }

    public class Likes
    {
        public int count { get; set; }
        public List<LikeRecord> records { get; set; }
        public int? nextPage { get; set; }
        public long? anchor { get; set; }
        public int? previousPage { get; set; }
        public int size { get; set; }
    }

    public class RepostUser
    {
        public string username { get; set; }
        public int verified { get; set; }
        public string description { get; set; }

        [JsonProperty(PropertyName = "avatarUrl")]
        public string jsonAvatarUrl { get; set; }

        [JsonIgnore]
        public string avatarUrl
        {
            get
            {
                if (jsonAvatarUrl.ToLower().Contains("default"))
                    return "ms-appx:///Assets/avatar_default.png";
                return jsonAvatarUrl;
            }
            set { jsonAvatarUrl = value; }
        }

        public long userId { get; set; }
        [JsonProperty(PropertyName = "private")]
        public bool privateProfile { get; set; }
        public string location { get; set; }
        public bool? explicitContent { get; set; }
        public int unflaggable { get; set; }
    }

    /// <summary>
    /// Set on a timeline item that appears as someone's revine; VineRecord reads its userId and
    /// username for the "Revined by" text.
    /// </summary>
    public class Repost
    {
        public string username { get; set; }
        public int verified { get; set; }
        public string location { get; set; }
        public string created { get; set; }
        public string avatarUrl { get; set; }
        public long repostId { get; set; }
        public long postId { get; set; }
        public long userId { get; set; }
        public RepostUser user { get; set; }
    }

    public class CommentUser
    {
        [JsonProperty(PropertyName = "private")]
        public bool privateProfile { get; set; }
    }

    public class CommentRecord
    {
        public string comment { get; set; }
        public string username { get; set; }
        public int verified { get; set; }

        [JsonProperty(PropertyName = "avatarUrl")]
        public string jsonAvatarUrl { get; set; }
        /// <summary>
        /// Unlike the other avatar getters, a null or empty URL also falls back to the bundled
        /// asset, and the "default" match here is case-sensitive.
        /// </summary>
        [JsonIgnore]
        public string avatarUrl { get { if (string.IsNullOrEmpty(jsonAvatarUrl) || jsonAvatarUrl.Contains("default")) return "ms-appx:///Assets/avatar_default.png"; return jsonAvatarUrl; } }

        public DateTime created { get; set; }
        public long? userId { get; set; }
        public string modified { get; set; }
        public List<Entity> entities { get; set; }
        public string location { get; set; }
        public long? commentId { get; set; }
        public long? postId { get; set; }
        public CommentUser user { get; set; }
    }

    /// <summary>
    /// seeCommentStr reads count and records.Count separately and treats count minus five as the
    /// number of older comments.
    /// </summary>
    public class Comments
    {
        public int count { get; set; }
        public List<CommentRecord> records { get; set; }
        public int? nextPage { get; set; }
        public long? anchor { get; set; }
        public int? previousPage { get; set; }
        public int size { get; set; }
    }

    public class Reposts
    {
        public int count { get; set; }
        /// <summary>
        /// Records stay untyped objects; VineRecord reads only count.
        /// </summary>
        public List<object> records { get; set; }
        public int? nextPage { get; set; }
        public long? anchor { get; set; }
        public int? previousPage { get; set; }
        public int size { get; set; }
    }

    public class VineRecord : BaseModel
    {
        public bool IsPaused { get; set; }

        /// <summary>
        /// Derived from myRepostId, whose setter raises the change under this name; a value of 0
        /// reads as not reposted.
        /// </summary>
        [JsonIgnore]
        public bool reposted { get { return myRepostId != 0; } }

        [JsonIgnore]
        public Visibility hasVenue { get { return foursquareVenueId == null ? Visibility.Collapsed : Visibility.Visible; } }

        [JsonIgnore]
        public string venueUrl
        {
            get
            {
                // Picks a bundled icon by keyword in the lower-cased category short name, checked
                // in order so the first match wins. For example, "Tech Startup" contains "tech"
                // and yields the office icon. A missing venue id, a null category or no keyword
                // match all give the residential icon.
                var baseUrl = "ms-appx:///Assets/Venues/";
                if (foursquareVenueId != null)
                {
                    // Starts empty rather than null, so the Contains checks below never run on
                    // null.
                    var catShortName = "";
                    if (venueCategoryShortName != null)
                        catShortName = venueCategoryShortName.ToLower();
                    if (catShortName.Contains("restaurant"))
                        baseUrl += "RestaurantMainFeedLocationIcon@2x.png";
                    else if (catShortName.Contains("tech") || catShortName.Contains("office"))
                        baseUrl += "OfficeMainFeedLocationIcon@2x.png";
                    else if (catShortName.Contains("nature") || catShortName.Contains("forest"))
                        baseUrl += "NatureMainFeedLocationIcon@2x.png";
                    else if (catShortName.Contains("night") || catShortName.Contains("club") || catShortName.Contains("pub"))
                        baseUrl += "NightlifeMainFeedLocationIcon@2x.png";
                    else if (catShortName.Contains("mall") || catShortName.Contains("shop") || catShortName.Contains("warehouse"))
                        baseUrl += "ShopMainFeedLocationIcon@2x.png";
                    else if (catShortName.Contains("school") || catShortName.Contains("college") || catShortName.Contains("university"))
                        baseUrl += "UniversityMainFeedLocationIcon@2x.png";
                    else baseUrl += "ResidentialMainFeedLocationIcon@2x.png";
                }
                else baseUrl += "ResidentialMainFeedLocationIcon@2x.png";
                return baseUrl;
            }
        }

        [JsonIgnore]
        public string venueNameCaps
        {
            get
            {
                if (venueName != null)
                    return venueName.ToUpper();
                return "";
            }
        }

        [JsonIgnore]
        public Visibility isRepost
        {
            get
            {
                if (repost != null)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        [JsonIgnore]
        public string repostUsername
        {
            get
            {
                // Shows "Revined by me" when the reposter is the signed-in user and the reposter's
                // username otherwise; it is empty when the item is not a repost.
                if (repost != null)
                    return "Revined by " + (repost.userId == App.vineClient.CurrentVineUser.userId ? "me" : repost.username);
                return "";
            }
        }

        /// <summary>
        /// Short elapsed-time text from created to the current UTC time, recomputed on every read.
        /// </summary>
        [JsonIgnore]
        public string timeSince { get { return Helpers.FormatExtensions.ToShortTime(DateTime.UtcNow - created); } }

        [JsonIgnore]
        public string likedCountStr
        {
            get
            {
                var ret = "";
                // Empty when there are no likes; otherwise the shortened count plus a suffix,
                // singular only when the count is exactly 1 and plural for any larger count.
                if (likes.count > 0)
                {
                    ret = Helpers.FormatExtensions.ToShortNumber(likes.count);
                    if (likes.count == 1)
                        ret += " person like this";
                    else ret += " people like this";
                }
                return ret;
            }
        }

        [JsonIgnore]
        public string revinedCountStr
        {
            get
            {
                var ret = "";
                // Same pattern as the like text: empty for zero revines, with the singular suffix
                // only for exactly one.
                if (reposts.count > 0)
                {
                    ret = Helpers.FormatExtensions.ToShortNumber(reposts.count);
                    if (reposts.count == 1)
                        ret += " revine";
                    else ret += " revines";
                }
                return ret;
            }
        }

        [JsonIgnore]
        public string seeCommentStr
        {
            get
            {
                var ret = "";
                // count becomes the number of comments beyond the five shown. When records holds
                // one to five comments the text is always empty. Otherwise a count of 12 with 10
                // records gives 7 and a plural "older comments" text, while a count of 3 with no
                // records gives -2 and stays empty.
                var count = comments.count;
                count -= commentsToShow;
                if (comments.records.Count <= commentsToShow && comments.records.Count > 0)
                    ret = "";
                else
                {
                    if (count > 0)
                        ret = "See " + Helpers.FormatExtensions.ToShortNumber(count) + " older comment";
                    if (count > 1)
                        ret += "s";
                }
                return ret;
            }
        }
        /// <summary>
        /// How many of the newest comments newestCommentEntities keeps; seeCommentStr subtracts the
        /// same number.
        /// </summary>
        const int commentsToShow = 5;
        /// <summary>
        /// Cache for newestCommentEntities; it is built on first read and then reused, so later
        /// changes to comments are not reflected.
        /// </summary>
        List<RichComment> _newestComments;
        [JsonIgnore]
        public List<RichComment> newestCommentEntities
        {
            get
            {
                if (_newestComments == null)
                {
                    // Takes the last min(5, records.Count) records in list order: 8 records gives
                    // indices 3 to 7, and 2 records gives 0 and 1. Null or empty records leave the
                    // cached list empty.
                    var num = commentsToShow;
                    _newestComments = new List<RichComment>();
                    if (comments.records != null && comments.records.Count > 0)
                    {
                        if (comments.records.Count < commentsToShow)
                        {
                            num = comments.records.Count;
                        }

                        for (var i = comments.records.Count - num; i < comments.records.Count; i++)
                        {
                            var c = comments.records[i];
                            // The explicit conversion rewrites the CommentRecord's own text and
                            // entities, so the record no longer holds the server's original
                            // comment text.
                            _newestComments.Add((RichComment)c);
                        }
                    }
                }
                return _newestComments;
            }
        }

        public Visibility revineVis
        {
            // The revine button shows only on posts authored by someone other than the signed-in
            // user.
            get
            {
                if (userId != App.vineClient.CurrentVineUser.userId)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        public Visibility mainSep
        {
            get
            {
                // Collapsed when there is no comment link, like text or revine text and no comment
                // records; otherwise collapsed when the description is empty. It is visible only
                // with some social content and a description.
                var v = Visibility.Visible;
                if (String.IsNullOrEmpty(seeCommentStr) && String.IsNullOrEmpty(likedCountStr) && String.IsNullOrEmpty(revinedCountStr) && comments.records.Count == 0)
                {
                    v = Visibility.Collapsed;
                }
                else
                {
                    if (string.IsNullOrEmpty(description))
                        v = Visibility.Collapsed;
                }
                return v;
            }
        }

        private bool _liked;

        public bool liked { get { return _liked; } set { _liked = value; NotifyPropertyChanged("liked"); } }

        private long _repostId = 0;
        /// <summary>
        /// Raises reposted as well as myRepostId, because reposted is computed from this value and
        /// has no setter of its own.
        /// </summary>
        public long myRepostId { get { return _repostId; } set { _repostId = value; NotifyPropertyChanged("reposted"); NotifyPropertyChanged("myRepostId"); } }

        public string shareUrl { get; set; }
        public Reposts reposts { get; set; }
        public string foursquareVenueId { get; set; }
        public string venueCategoryId { get; set; }
        public string venueCategoryShortName { get; set; }
        public string venueCity { get; set; }
        public string venueCountryCode { get; set; }
        public string venueState { get; set; }
        public string venueAddress { get; set; }
        public string venueCategoryIconUrl { get; set; }
        public long userId { get; set; }

        [JsonProperty(PropertyName = "private")]
        public bool privateProfile { get; set; }
        public Likes likes { get; set; }
        public bool postToFacebook { get; set; }
        public string thumbnailUrl { get; set; }
        public bool explicitContent { get; set; }

        public Repost repost { get; set; }
        public bool verified { get; set; }


        [JsonProperty(PropertyName = "avatarUrl")]
        public string jsonAvatarUrl { get; set; }

        [JsonIgnore]
        public string avatarUrl
        {
            // Case-insensitive default-avatar swap; the setter notifies, so a changed avatar
            // refreshes bound views.
            get
            {
                if (jsonAvatarUrl.ToLower().Contains("default"))
                    return "ms-appx:///Assets/avatar_default.png";
                return jsonAvatarUrl;
            }
            set { jsonAvatarUrl = value; NotifyPropertyChanged("avatarUrl"); }
        }



        public string venueName { get; set; }
        public Comments comments { get; set; }
        public List<Entity> entities { get; set; }
        public string location { get; set; }
        public string videoLowURL { get; set; }
        public string username { get; set; }
        public string description { get; set; }
        public List<Object> tags { get; set; }
        public Object postVerified { get; set; }
        public long postId { get; set; }
        public bool postToTwitter { get; set; }
        public string videoUrl { get; set; }
        public DateTime created { get; set; }
    }

    /// <summary>
    /// Display form of a comment (text, entities, avatar and timestamp), produced from a
    /// CommentRecord by the explicit conversion below.
    /// </summary>
    public class RichComment
    {
        public string avatarUrl { get; set; }
        public long? userId { get; set; }
        public bool userIsOwner
        {
            get { return userId == App.vineClient.CurrentVineUser.userId; }
        }


        public long? commentId { get; set; }
        public string content { get; set; }
        public List<Entity> entities { get; set; }
        /// <summary>
        /// Long elapsed-time text, upper-cased, from createdAt to the current UTC time.
        /// </summary>
        public string timeSince { get { return Helpers.FormatExtensions.ToLongTime(DateTime.UtcNow - createdAt).ToUpper(); } }
        public DateTime createdAt { get; set; }
        public static explicit operator RichComment(CommentRecord c)
        {
            // A first entity whose range has more than two elements is the -1-tagged author
            // mention from an earlier conversion, so the prefix step is skipped. This keeps a
            // record converted twice from getting its username prepended twice.
            var found = c.entities.Count > 0 && c.entities[0].range.Count > 2;
            if (!found)
            {
                foreach (var e in c.entities)
                {
                    // Every existing range shifts right by the username length plus one for the
                    // space; for example, username "bob" turns range [3, 6] into [7, 10].
                    e.range[0] += c.username.Length + 1;
                    e.range[1] += c.username.Length + 1;
                }
                c.entities.Insert(0, new Entity { link = "vine://user-id/" + c.userId, range = new List<int>(), type = "mention" });
                c.entities[0].range.Add(0);
                c.entities[0].range.Add(c.username.Length);
                c.entities[0].range.Add(-1);
                // The text is prefixed last so it lines up with the shifted ranges: "hi @al" by
                // "bob" becomes "bob hi @al".
                c.comment = c.username + " " + c.comment;
            }
            // Copies the computed avatarUrl rather than the raw JSON value, so a server default
            // already maps to the bundled asset.
            return new RichComment { content = c.comment, entities = c.entities, avatarUrl = c.avatarUrl, createdAt = c.created, commentId = c.commentId, userId = c.userId };
        }
    }

    /// <summary>
    /// One page of timeline posts with count, size, and nullable anchor and page numbers.
    /// </summary>
    public class VineTimeline
    {
        public int count { get; set; }
        public List<VineRecord> records { get; set; }
        public int? nextPage { get; set; }
        public long? anchor { get; set; }
        public int? previousPage { get; set; }
        public int size { get; set; }
    }

    public class VineTimelineResponse : BaseResponse
    {
        public VineTimeline data { get; set; }
    }
}
