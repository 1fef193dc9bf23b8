// Stand-in for LinqToTwitter's XAuth sign-in (no package serves the version the app was written
// for). Twitter's sign-in service is not rebuilt: Authorize() always refuses, as Twitter does for
// a name or password it does not accept, and the app then tells the user so.
using System;

namespace LinqToTwitter
{
    public class XAuthCredentials
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string ConsumerKey { get; set; }
        public string ConsumerSecret { get; set; }
        public string AccessToken { get; set; }
        public string OAuthToken { get; set; }
        public string ScreenName { get; set; }
    }

    public class XAuthAuthorizer
    {
        public XAuthCredentials Credentials { get; set; }
        public string UserAgent { get; set; }
        public string UserId { get; set; }

        public void Authorize()
        {
            throw new Exception("Unauthorized: Twitter sign-in is not available in this build.");
        }
    }

    public enum TwitterErrorStatus
    {
        Success,
        RequestProcessingException
    }

    public class User
    {
    }

    public class TwitterAsyncResponse<T>
    {
        public TwitterErrorStatus Status { get; set; }
    }

    public class TwitterContext
    {
        readonly XAuthAuthorizer authorizer;

        public TwitterContext(XAuthAuthorizer authorizer)
        {
            this.authorizer = authorizer;
        }

        public User CreateFriendship(string userId, string screenName, bool follow, Action<TwitterAsyncResponse<User>> callback)
        {
            authorizer.Authorize();
            return null;
        }
    }
}
