/*
 * Bindable user profile that adds computed view properties on top of deserialized fields: whether
 * this is the signed-in user, which buttons to show, connection status text and shortened follower
 * counts. Several setters raise change events, some under a derived property's name rather than
 * their own, so that bound views refresh. The file also defines the profile response envelope and
 * the pending-notification count response.
 */
using Calsania.WinRT.Models;
using Newtonsoft.Json;
using Windows.UI.Xaml;

namespace Calsania.WinRT.API.Models
{
    /// <summary>
    ///     /users/{userId}
    /// </summary>
    public class UserProfile : BaseModel
    {
        public bool IsMe
        {
            // Compares against the signed-in user held by App.vineClient, reading
            // App.vineClient.CurrentVineUser on every access.
            get { return userId == App.vineClient.CurrentVineUser.userId; }
        }
        /// <summary>
        /// Follow controls show on other users' profiles, and settings show only on your own; both
        /// derive from IsMe and raise no change notification.
        /// </summary>
        [JsonIgnore]
        public Visibility followVis { get { return IsMe ? Visibility.Collapsed : Visibility.Visible; } }

        [JsonIgnore]
        public Visibility settingsVis { get { return IsMe ? Visibility.Visible : Visibility.Collapsed; } }

        public int followerCount { get; set; }
        public bool includePromoted { get; set; }
        public long userId { get; set; }
        public bool @private { get; set; }
        public int likeCount { get; set; }
        public int postCount { get; set; }
        public string edition { get; set; }
        public bool explicitContent { get; set; }
        public bool blocked { get; set; }
        public bool verified { get; set; }

        /// <summary>
        /// True only for one hard-coded user id.
        /// </summary>
        [JsonIgnore]
        public bool isAdmin
        {
            get { return userId == 965494344788459520; }
        }

        [JsonProperty(PropertyName = "avatarUrl")]
        public string jsonAvatarUrl { get; set; }

        [JsonIgnore]
        public string avatarUrl
        {
            get
            {
                // A case-insensitive match on "default" swaps in the bundled avatar; the setter
                // stores the raw URL and notifies under avatarUrl.
                if (jsonAvatarUrl.ToLower().Contains("default"))
                    return "ms-appx:///Assets/avatar_default.png";
                return jsonAvatarUrl;
            }
            set
            {
                jsonAvatarUrl = value;
                NotifyPropertyChanged("avatarUrl");
            }
        }


        public int authoredPostCount { get; set; }
        public string phoneNumber { get; set; }

        /// <summary>
        /// Status text for the settings view; it refreshes because the facebookConnected setter
        /// raises a change for facebookString.
        /// </summary>
        public string facebookString
        {
            get
            {
                if (!facebookConnected)
                    return "Not connected";
                return "Connected";
            }
        }

        public string twitterString
        {
            get
            {
                if (!twitterConnected)
                    return "Not connected";
                return "Connected";
            }
        }

        private bool _facebookConnected;

        public bool facebookConnected
        {
            get { return _facebookConnected; }
            // Notifies facebookString, not facebookConnected, so bindings to the text update while
            // bindings to the bool itself receive no event.
            set
            {
                _facebookConnected = value;
                NotifyPropertyChanged("facebookString");
            }
        }

        private bool _twitterConnected;

        public bool twitterConnected
        {
            get { return _twitterConnected; }
            set
            {
                _twitterConnected = value;
                NotifyPropertyChanged("twitterString");
            }
        }

        public string email { get; set; }

        private string _loc;
        public string location { get { return _loc; } set { _loc = value; NotifyPropertyChanged("location"); } }

        private string _username;
        public string username { get { return _username; } set { _username = value; NotifyPropertyChanged("username"); } }


        private string _descr;
        public string description { get { return _descr; } set { _descr = value; NotifyPropertyChanged("description"); } }

        public int followingCount { get; set; }

        /// <summary>
        /// ToShortNumber compacts the raw count for display; no notification is raised when
        /// followingCount changes.
        /// </summary>
        [JsonIgnore]
        public string FollowingCount
        {
            get { return Helpers.FormatExtensions.ToShortNumber(followingCount); }
        }

        [JsonIgnore]
        public string FollowerCount
        {
            get { return Helpers.FormatExtensions.ToShortNumber(followerCount); }
        }

        public bool blocking { get; set; }

        public string twitterId { get; set; }
        public string twitterOauthToken { get; set; }
        public string twitterOauthSecret { get; set; }

        private bool _following;
        public bool following { get { return _following; } set { _following = value; NotifyPropertyChanged("following"); } }

        public bool repostsEnabled { get; set; }
    }

    public class UserResponse : BaseResponse
    {
        public UserProfile data { get; set; }
    }


    /// <summary>
    ///     /users/{userId}/notifications
    /// </summary>
    public class PendingNotificationResponse : BaseResponse
    {
        /// <summary>
        /// Count of pending notifications; it is nullable, so a response without a value
        /// deserializes to null.
        /// </summary>
        public int? data { get; set; }
    }
}
