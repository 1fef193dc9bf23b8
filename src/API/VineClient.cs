using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Net.Http;
using Calsania.WinRT.API.Models;
using System.Net.Http.Headers;
using LinqToTwitter;
using Windows.Security.Authentication.Web;
using Windows.UI.Core;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml.Controls;
using System.Net;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Windows.UI.Popups;
using Windows.Storage;
using Windows.Media.Capture;
using Calsania.WinRT.Common;
using Windows.UI.Xaml.Navigation;
using Windows.UI.Xaml;
using Calsania.WinRT.Helpers;
using Calsania.WinRT.UserControls;
using Windows.Globalization;
using Windows.UI.Xaml.Media.Imaging;
using Windows.Media.MediaProperties;
using Windows.Storage.Streams;

namespace Calsania.WinRT.API
{
    public partial class VineClient
    {        
        // Vine URLs
        const string BASE_API_ENDPOINT = @"https://api.vineapp.com/";
        const string BASE_MEDIA_ENDPOINT = @"https://media.vineapp.com/";

        // Timeline URLs        
        const string TIMELINE_PATH = @"https://api.vineapp.com/timelines/";
        const string TIMELINE_POST_PATH = @"https://api.vineapp.com/timelines/posts/";
        const string TIMELINE_GRAPH_PATH = @"https://api.vineapp.com/timelines/graph"; // Home feed of who you follow
        const string TIMELINE_POPULAR_PATH = @"https://api.vineapp.com/timelines/popular"; // Popular
        const string TIMELINE_RISING_PATH = @"https://api.vineapp.com/timelines/users/trending"; // Rising        
        const string TIMELINE_USERS_PATH = @"https://api.vineapp.com/timelines/users/"; // Personal feed, user id       
        const string TIMELINE_TAG_PATH = @"https://api.vineapp.com/timelines/tags/"; // Tags feed        
        const string TIMELINE_CHANNEL_POPULAR_PATH = @"https://api.vineapp.com/timelines/channels/{0}/popular"; //Channel popular feed with channelId        
        const string TIMELINE_CHANNEL_RECENT_PATH = @"https://api.vineapp.com/timelines/channels/{0}/recent"; // Channel recent feed with channelId

        // User URLs
        const string USERS_BASE_PATH = @"https://api.vineapp.com/users"; // Current User profile       
        const string USERS_PATH = @"https://api.vineapp.com/users/"; // Other User profile        
        const string USERS_PENDING_NOTIFICATIONS_PATH = @"https://api.vineapp.com/users/{0}/pendingNotificationsCount"; // Get pending notification count        
        const string USERS_EXPLICIT_PATH = @"https://api.vineapp.com/users/{0}/explicit "; // Explicit toggle for who saw your posts        
        const string USERS_FOLLOWERS_PATH = @"https://api.vineapp.com/users/{0}/followers"; // users that follow user id
        const string USERS_FOLLOWING_PATH = @"https://api.vineapp.com/users/{0}/following"; // users that the user id follow
        const string USERS_REPOST_FOLLOW = @"https://api.vineapp.com/users/{0}/followers/reposts"; // Also follows the reposts they made
        const string USERS_BLOCK_PATH = @"https://api.vineapp.com/users/{0}/blocked/{1}"; // Path to block user with id = {0} from seeing our content, using our username
        const string USERS_REPORT_PATH = @"https://api.vineapp.com/users/{0}/complaints "; // Report a user
        const string USERS_RESET_PATH = @"https://api.vineapp.com/users/forgotPassword?email=";
        const string USERS_TWT_SUGGESTED_PATH = @"https://api.vineapp.com/users/{0}/following/suggested/twitter"; // suggested users to follow from own twitter account

        // Channel URLs
        const string EDITIONS_PATH = @"https://api.vineapp.com/editions";

        // Search URLs        
        const string SEARCH_USER_PATH = @"https://api.vineapp.com/users/search/";
        const string SEARCH_TAGS_PATH = @"https://api.vineapp.com/tags/search/";
        /// <summary>
        /// {0} is the query, {1} the page and {2} the page size.
        /// </summary>
        const string SEARCH_PATH = @"https://api.vineapp.com/users/search/{0}?page={1}&size={2}";

        // Authentication URLs
        const string AUTH_VINE_PATH = @"https://api.vineapp.com/users/authenticate";
        const string TWT_AUTH_VINE_PATH = @"https://api.vineapp.com/users/authenticate/twitter";
        const string FBOOK_AUTH_VINE = @"https://facebook.com/dialog/oauth?type=user_agent&e2e={""init"":1385665895300}&scope=&client_id=YOUR_FACEBOOK_APP_ID&state={""is_open_session"":true,""is_active_session"":true,""com.facebook.sdk_client_state"":true,""3_method"":""browser_auth"",""0_auth_logger_id"":""B72B42C9-7A51-4034-97B6-C6458291E549""}&redirect_uri=fbYOUR_FACEBOOK_APP_ID://authorize&display=touch";

        // Post URLs
        const string POST_PATH = @"https://api.vineapp.com/posts/";
        const string POST_REPORT_PATH = @"https://api.vineapp.com/posts/{0}/complaints"; // {0} = postId        
        const string POST_LIKE_PATH = @"https://api.vineapp.com/posts/{0}/likes"; // {0} = postId        
        const string POST_REPOST_PATH = @"https://api.vineapp.com/posts/{0}/repost";
        const string POST_REPOSTS_PATH = @"https://api.vineapp.com/posts/{0}/reposts";
        const string POST_COMMENT_PATH = @"https://api.vineapp.com/posts/{0}/comments";
        const string POST_SHARE_FBOOK_PATH = @"https://api.vineapp.com/posts/{0}/share/facebook";
        const string POST_SHARE_TWT_PATH = @"https://api.vineapp.com/posts/{0}/share/twitter";
        const string UPLOAD_PATH = @"https://media.vineapp.com/upload/";
        const string UPLOAD_AVATAR_PATH = @"https://media.vineapp.com/upload/avatars/1.4.4.jpg";
        const string UPLOAD_VIDEO_PATH = @"https://media.vineapp.com/upload/videos/1.3.4.mp4";
        const string UPLOAD_THUMB_PATH = @"https://media.vineapp.com/upload/thumbs/1.3.4.mp4.jpg";

        // Other constants
        const string TWT_CONSUMER_KEY = @"YOUR_TWITTER_CONSUMER_KEY";
        const string TWT_CONSUMER_SECRET = @"YOUR_TWITTER_CONSUMER_SECRET";
        const int TIMELINE_SIZE = 20;
        const int NOTIFICATIONS_SIZE = 20;

        /// <summary>
        /// This is a public field read at call time by IsAuthenticated and CreateHttpClient.
        /// Changing it alters the headers of clients created afterwards.
        /// </summary>
        public AuthenticationState VineAuthState = AuthenticationState.NotAuthenticated;

        #region Page State

        public VineClient()
        {
            // The device id is generated only once and persisted, so it stays the same across
            // launches. Format "n" gives 32 hex digits with no hyphens.
            if (!ApplicationSettings.HasSetting<string>("deviceId"))
            {
                ApplicationSettings.SetSetting<string>("deviceId", Guid.NewGuid().ToString("n"));
            }

            // Current User
            if (ApplicationSettings.HasSetting<string>("vineCurrentUser"))
            {
                // A stored user restores the session locally, and the state becomes Authenticated
                // without contacting the server.
                var userData =
                    JsonConvert.DeserializeObject<UserData>(ApplicationSettings.GetSetting<string>("vineCurrentUser"));
                this.CurrentVineUser = userData;
                this.VineAuthState = AuthenticationState.Authenticated;
            }
        }

        /// <summary>
        /// Current iso country/region code
        /// </summary>
        public string CurrentEdition
        {
            get
            {
                // Returns the two-letter code of the user's home region, such as "US".
                var region = new GeographicRegion();
                return region.CodeTwoLetter;
            }
        }

        /// <summary>
        /// Gets the device identifier.
        /// </summary>
        /// <value>
        /// The device identifier.
        /// </value>
        string DeviceId
        {
            // The constructor always stores this setting, so it is present once an instance
            // exists.
            get { return ApplicationSettings.GetSetting<string>("deviceId"); }
        }

        /// <summary>
        /// Gets the default query parameters.
        /// </summary>
        /// <value>
        /// The default query parameters.
        /// </value>
        Dictionary<string, string> DefaultParams
        {
            get
            {
                // A new dictionary is built on each read, so callers may change it without
                // affecting others.
                var parameters = new Dictionary<string, string>();
                parameters.Add("deviceToken", DeviceId);

                return parameters;
            }
        }

        /// <summary>
        /// Each call returns a new HttpClient that the caller must dispose. The session header is
        /// added only if the state is Authenticated when the client is created; a client made
        /// before login never carries it.
        /// </summary>
        public HttpClient CreateHttpClient()
        {
            HttpClient client = new HttpClient(new HttpClientHandler()
            {
                AutomaticDecompression = System.Net.DecompressionMethods.Deflate | System.Net.DecompressionMethods.GZip
            });
            client.DefaultRequestHeaders.Add("X-Vine-Client", "android/1.4.4");
            // CurrentVineUser must be non-null whenever the state is Authenticated.
            if (this.VineAuthState == AuthenticationState.Authenticated)
                client.DefaultRequestHeaders.Add("vine-session-id", CurrentVineUser.key);
            client.DefaultRequestHeaders.UserAgent.ParseAdd("Mozilla/5.0 (Linux; U; Android 2.3; en-us) AppleWebKit/999+ (KHTML, like Gecko) Safari/999.9");
            // The languages are listed with falling quality weights, from 1 down to 0.5.
            client.DefaultRequestHeaders.AcceptLanguage.ParseAdd(@"en;q=1, fr;q=0.9, de;q=0.8, ja;q=0.7, nl;q=0.6, it;q=0.5");

            return client;
        }

        public bool IsAuthenticated
        {
            get { return VineAuthState == AuthenticationState.Authenticated; }
        }

        public UserData CurrentVineUser { get; set; }

        /// <summary>
        /// Logs the user out.
        /// </summary>
        /// <returns></returns>
        public async Task Logout()
        {
            var busy = BusyIndicator.Start(false, "");
            try
            {
                // The server logout runs before the local state is cleared, so this client still
                // sends vine-session-id. Any failure is ignored, so local sign-out always
                // continues.
                await EasyGetPostOrDelete(AUTH_VINE_PATH, false, true);
            }
            catch { }

            // Removing the stored user stops the constructor from restoring the session on the
            // next launch.
            ApplicationSettings.RemoveSetting("vineCurrentUser", true);
            CurrentVineUser = null;
            VineAuthState = AuthenticationState.NotAuthenticated;
            HelperEvents.CloseAllFlyouts();
            var rootFrame = Window.Current.Content as Frame;
            // If the window content is not a Frame, a new one is installed so that navigating to
            // MainPage always has a frame.
            if (rootFrame == null)
            {
                rootFrame = new Frame();
                Window.Current.Content = rootFrame;
            }
            rootFrame.Navigate(typeof(MainPage));
            App.mainViewModel = null;
            busy.Close();
        }
        
        private BusyIndicator loginBusy;

        /// <summary>
        /// Pops up the login dialog for vine.
        /// </summary>
        /// <returns></returns>
        /// 
        public async Task<bool> ShowLogin(bool useTwitter = false)
        {
            KeyValuePair<string, string> login = await LoginFlyout.GetLogin(useTwitter);
            // A null Key means the dialog was dismissed, and no busy indicator has been started
            // yet.
            if (login.Key == null)
            {
                return false;
            }
            // The indicator is closed in finally, which covers the early return false as well as
            // any exception from authentication.
            loginBusy = BusyIndicator.Start(false, "");
            try
            {
                if (useTwitter)
                {
                    XAuthAuthorizer auth = await TwitterAuth(login.Key, login.Value);
                    if (!await TwitterLogin(auth, login.Key))
                    {
                        return false;
                    }
                }
                else
                {
                    await AuthVine(login.Key, login.Value);
                }
                // The current user is refreshed only after authentication succeeded.
                UpdateCurrentUser();
                return true;
            }
            finally
            {
                loginBusy.Close();
            }
        }

        /// <summary>
        /// Connect twitter with vine
        /// </summary>        
        public async Task<bool> ConnectTwitter()
        {
            KeyValuePair<string, string> login = await LoginFlyout.GetLogin(true);
            if (login.Key == null)
            {
                return false;
            }
            XAuthAuthorizer auth = await TwitterAuth(login.Key, login.Value);
            // Links the Twitter account obtained from the login dialog to the current profile. A
            // null Key returns false before any request is made.
            await UpdateUserProfile(twitterId: auth.UserId, twitterOauthSecret: auth.Credentials.AccessToken, twitterOauthToken: auth.Credentials.OAuthToken);
            return true;
        }

        /// <summary>
        /// As async void, this cannot be awaited, and callers never see its exceptions. Only the
        /// listed fields are copied, so key and userId stay as they were, and a null profile leaves
        /// the user unchanged.
        /// </summary>
        public async void UpdateCurrentLocalUser()
        {
            try
            {
                var user = await this.GetUserProfile(CurrentVineUser.userId.ToString());
                if (user != null)
                {
                    CurrentVineUser.username = user.username;
                    CurrentVineUser.avatarUrl = user.avatarUrl;
                    CurrentVineUser.location = user.location;
                    CurrentVineUser.phoneNumber = user.phoneNumber;
                    CurrentVineUser.twitterConnected = user.twitterConnected;
                    CurrentVineUser.facebookConnected = user.facebookConnected;
                    CurrentVineUser.@private = user.@private;
                }
            }
            catch (Exception ex)
            {
                // The inner exception's message is logged when there is one, otherwise the outer
                // message.
                System.Diagnostics.Debug.WriteLine((ex.InnerException ?? ex).Message);
            }
        }

        /// <summary>
        /// Authenticates the specified credentials.
        /// </summary>
        /// <param name="username">The username.</param>
        /// <param name="password">The password.</param>
        /// <returns></returns>
        public async Task<bool> Authenticate(string username, string password)
        {
            return true;
        }

        /// <summary>
        /// Signs up twt.
        /// </summary>
        /// <param name="username">The username.</param>
        /// <param name="phone">The phone.</param>
        /// <param name="twitterId">The twitter id.</param>
        /// <param name="twitterOauthSecret">The twitter oauth secret.</param>
        /// <param name="twitterOauthToken">The twitter oauth token.</param>
        /// <returns></returns>
        public async Task<UserData> SignUpTwt(string username, string phone, string twitterId,
                                                string twitterOauthSecret, string twitterOauthToken)
        {
            return null;
        }

        /// <summary>
        /// Signs up.
        /// </summary>
        /// <param name="username">The username.</param>
        /// <param name="password">The password.</param>
        /// <param name="email">The email.</param>
        /// <param name="phone">The phone.</param>
        /// <returns></returns>
        public async Task<UserData> SignUp(string username, string password, string email, string phone)
        {
            return null;
        }

        #endregion

        #region User Profile

        public event EventHandler FinishedFbookAuth;
        private BusyIndicator waiting;

        /// <summary>
        /// true starts a busy indicator and false closes it. Setting false requires an earlier
        /// true, because waiting is dereferenced without a null check.
        /// </summary>
        public bool IsWaiting
        {
            get { return waiting != null; }
            set
            {
                if (!value)
                {
                    waiting.Close();
                    waiting = null;
                }
                else
                {
                    waiting = BusyIndicator.Start(true, "");
                }
            }
        }

        public void VineStartFbookAuth()
        {
            // The indicator is shown before the browser opens and stays up until
            // VineFinishFbookAuth sets IsWaiting to false.
            this.IsWaiting = true;
            ProtocolNavigationHelper.OpenUri(new Uri(VineClient.FBOOK_AUTH_VINE));
        }

        /// <summary>
        /// Vines the finish fbook authentication.
        /// </summary>
        /// <param name="token">The token.</param>
        public async void VineFinishFbookAuth(string token)
        {
            try
            {
                // The whole profile is sent back. Every field except the Facebook ones is copied
                // from the freshly fetched profile, so only the Facebook link changes.
                var userProfile = await this.GetUserProfile(CurrentVineUser.userId.ToString());
                await this.UpdateUserProfile(
                    username: userProfile.username,
                    email: userProfile.email,
                    description: userProfile.description,
                    location: userProfile.location,
                    phoneNumber: userProfile.phoneNumber,
                    avatarUrl: userProfile.jsonAvatarUrl,
                    facebookId: await GetFacebookId(token),
                    facebookOauthToken: token,
                    twitterId: userProfile.twitterId,
                    twitterOauthToken: userProfile.twitterOauthToken,
                    twitterOauthSecret: userProfile.twitterOauthSecret,
                    @private: userProfile.@private);
            }
            catch (Exception ex)
            {
                // On failure the indicator is cleared before the message box and FinishedFbookAuth
                // is not raised. IsWaiting is reset on both paths.
                this.IsWaiting = false;
                MessageBox.Show(ex.Message, "Facebook Error");
                return;
            }
            this.IsWaiting = false;
            // The event is raised with null EventArgs and only after a successful update.
            if (this.FinishedFbookAuth != null)
                this.FinishedFbookAuth(this, null);
        }

        /// <summary>
        /// Updates the region.
        /// </summary>
        /// <param name="editionId">The edition identifier.</param>
        /// <returns></returns>
        public async Task UpdateRegion(string editionId)
        {
        }

        /// <summary>
        /// Marks the content of the explicit.
        /// </summary>
        /// <param name="isExplicit">if set to <c>true</c> [is explicit].</param>
        /// <returns></returns>
        public async Task MarkExplicitContent(bool isExplicit)
        {
        }

        /// <summary>
        /// Takes the new avatar pic.
        /// </summary>
        /// <returns></returns>
        public async Task<string> TakeNewAvatarPic()
        {
            return null;
        }

        public async Task<string> TakeExistingAvatarPic()
        {
            return null;
        }

        /// <summary>
        /// Uploads the picture.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <returns></returns>
        async Task<string> uploadPicture(Stream stream)
        {
            return string.Empty;
        }

        /// <summary>
        /// Creates the content of the stream.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <param name="contentType">Type of the content.</param>
        /// <returns></returns>
        StreamContent CreateStreamContent(Stream stream, string contentType)
        {
            // The content wraps the caller's stream. The media type given here becomes the
            // Content-Type header, for example "image/jpeg" for avatars.
            var content = new StreamContent(stream);
            content.Headers.ContentType = new MediaTypeHeaderValue(contentType);
            return content;
        }

        /// <summary>
        /// Gets the friend suggestions.
        /// </summary>
        public async Task GetSuggestions()
        {
        }

        /// <summary>
        /// Gets the pending notifications count.
        /// </summary>
        /// <returns></returns>
        public async Task<int> GetPendingNotificationsCount()
        {
            return 0;
        }

        /// <summary>
        /// Gets the followers.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="page">The page.</param>
        /// <param name="anchor">The anchor.</param>
        /// <param name="size">The size.</param>
        /// <returns></returns>
        public async Task<Users> GetFollowers(long id, int page = -1, long anchor = -1L, int size = 20)
        {
            return new Users();
        }

        /// <summary>
        /// Gets the following.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="page">The page.</param>
        /// <param name="anchor">The anchor.</param>
        /// <param name="size">The size.</param>
        /// <returns></returns>
        public async Task<Users> GetFollowing(long id, int page = -1, long anchor = -1L, int size = 20)
        {
            return new Users();
        }

        /// <summary>
        /// Protects the revines mode.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="isUnfollow">if set to <c>true</c> [is unfollow].</param>
        /// <returns></returns>
        public async Task FollowRevines(long id, bool isUnfollow = false)
        {
        }

        #endregion
    }
}
