/*
 * Deserialized notification entry with two computed display properties: elapsed-time text, and an
 * avatar URL that replaces server default avatars with a bundled asset.
 */
using System;
using System.Collections.Generic;
using Calsania.WinRT.Helpers;
using Newtonsoft.Json;

namespace Calsania.WinRT.API.Models
{
    public class Notification
    {
        [JsonIgnore]
        public string timeSince
        {
            // Elapsed time from created to the current UTC instant, formatted by ToLongTime and
            // upper-cased; it is recomputed on every read and never serialized.
            get { return FormatExtensions.ToLongTime(DateTime.UtcNow - created).ToUpper(); }
        }

        public string body { get; set; }
        public long? displayUserId { get; set; }
        public string thumbnailUrl { get; set; }
        public int verified { get; set; }
        public List<Entity> entities { get; set; }

        [JsonProperty(PropertyName = "avatarUrl")]
        public string jsonAvatarUrl { get; set; }

        [JsonIgnore]
        public string avatarUrl
        {
            get
            {
                // The match is case-insensitive, so any URL containing "default" in any casing
                // maps to the packaged image; the setter writes the raw field, which is the one
                // JSON fills.
                if (jsonAvatarUrl.ToLower().Contains("default"))
                    return "ms-appx:///Assets/avatar_default.png";
                return jsonAvatarUrl;
            }
            set { jsonAvatarUrl = value; }
        }

        public int notificationTypeId { get; set; }
        public DateTime created { get; set; }
        public long? userId { get; set; }
        public bool @private { get; set; }
        public string displayAvatarUrl { get; set; }
        public long postAuthorId { get; set; }
        public long? notificationId { get; set; }
        public string postAuthorUsername { get; set; }
        public long postId { get; set; }
    }
}
