/*
 * Bindable user list entry shared by the search and user-list pages, with computed identity and
 * avatar properties; the file also defines the Users page and its response envelope.
 */
using System.Collections.Generic;
using Calsania.WinRT.Models;
using Newtonsoft.Json;

namespace Calsania.WinRT.API.Models
{
    public class UserRecord : BaseModel
    {
        public bool IsMe
        {
            // userId is nullable here; a null userId never equals a non-null id, so IsMe is then
            // false.
            get { return userId == App.vineClient.CurrentVineUser.userId; }
        }

        public string username { get; set; }
        public string description { get; set; }
        public string location { get; set; }
        public bool verified { get; set; }
        /// <summary>
        /// True only for one hard-coded user id.
        /// </summary>
        [JsonIgnore]
        public bool isAdmin
        {
            get { return userId == 965494344788459520; }
        }


        public int followRequested { get; set; }
        public string created { get; set; }
        public long? repostId { get; set; }
        public long? likeId { get; set; }


        [JsonProperty(PropertyName = "avatarUrl")]
        public string jsonAvatarUrl { get; set; }

        /// <summary>
        /// Unlike the other avatar getters, this match is case-sensitive, and there is no setter,
        /// so the value changes only through jsonAvatarUrl.
        /// </summary>
        [JsonIgnore]
        public string avatarUrl { get { if (jsonAvatarUrl.Contains("default")) return "ms-appx:///Assets/avatar_default.png"; return jsonAvatarUrl; } }

        public long? userId { get; set; }
        public bool blocked { get; set; }

        /// <summary>
        /// The setter notifies, so toggling follow updates the bound row.
        /// </summary>
        private bool _following;
        public bool following { get { return _following; } set { _following = value; NotifyPropertyChanged("following"); } }
        public long? postId { get; set; }

        public User user { get; set; }
    }

    public class Users
    {
        public int count { get; set; }
        public List<UserRecord> records { get; set; }
        public int? nextPage { get; set; }
        public int anchor { get; set; }
        public int? previousPage { get; set; }
        public int size { get; set; }
    }

    public class UsersResponse : BaseResponse
    {
        public Users data { get; set; }
    }
}
