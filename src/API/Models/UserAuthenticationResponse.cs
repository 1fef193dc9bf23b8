/*
 * Account data returned on sign-in (identity, key, avatar, edition, linked-network flags,
 * location, phone and privacy), wrapped in the standard response envelope.
 */
namespace Calsania.WinRT.API.Models
{
    /// <summary>
    ///     /users/authenticate
    /// </summary>
    public class UserData
    {
        public string username { get; set; }
        public long userId { get; set; }
        public string key { get; set; }
        public string avatarUrl { get; set; }
        public string edition { get; set; }
        public bool twitterConnected { get; set; }
        public bool facebookConnected { get; set; }
        public string location { get; set; }
        public string phoneNumber { get; set; }
        public bool @private { get; set; }
    }

    public class UserAuthenticationResponse : BaseResponse
    {
        public UserData data { get; set; }
    }
}
