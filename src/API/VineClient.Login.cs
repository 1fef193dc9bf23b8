/*
 * Signs a user in to Vine with email and password or through Twitter, and keeps the shared
 * CurrentVineUser and VineAuthState in step with the result. For Twitter, TwitterAuth first gets
 * an xAuth authorizer, and TwitterLogin then sends its user id and tokens to the Vine server
 * through VineTwtAuth. A rejection there is read as an unknown user, which leads to a confirmation
 * prompt, a sign-up flyout and registration. UpdateCurrentUser refreshes profile fields and saves
 * the user as JSON in application settings. Each successful login sends an analytics event naming
 * the method used.
 */
namespace Calsania.WinRT.API
{
    using Calsania.WinRT.API.Models;
    using Calsania.WinRT.Common;
    using Calsania.WinRT.Helpers;
    using Calsania.WinRT.UserControls;
    using GoogleAnalytics;
    using LinqToTwitter;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading.Tasks;
    using Windows.ApplicationModel;
    using Windows.Foundation;
    using Windows.Security.Authentication.Web;
    using Windows.Storage;
    using Windows.System;
    using Windows.UI.Xaml.Media;
    using Windows.UI.Xaml.Media.Animation;

    public partial class VineClient
    {
        /// <summary>
        /// Declared async void, so callers cannot await it or see its errors; every exception is
        /// caught and only written to debug output.
        /// </summary>
        private async void UpdateCurrentUser()
        {
            try
            {
                UserProfile profile = await App.vineClient.GetUserProfile("me");
                // Copies selected fields onto the existing CurrentVineUser instead of replacing
                // the object, so any other fields it holds stay as they were.
                CurrentVineUser.avatarUrl = profile.avatarUrl;
                CurrentVineUser.username = profile.username;
                CurrentVineUser.facebookConnected = profile.facebookConnected;
                CurrentVineUser.twitterConnected = profile.twitterConnected;
                // Saves the whole user as JSON under "vineCurrentUser", so the settings copy
                // matches the fields just refreshed.
                ApplicationSettings.SetSetting<string>("vineCurrentUser", JsonConvert.SerializeObject(CurrentVineUser), true);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine((ex.InnerException ?? ex).Message);
            }
        }

        /// <summary>
        /// Returns true on success and never returns false: a failed login throws an Exception
        /// carrying the server's error text.
        /// </summary>
        public async Task<bool> AuthVine(string username, string password)
        {
            using (HttpClient client = CreateHttpClient())
            {
                Dictionary<string, string> parameters = DefaultParams;
                parameters.Add("username", username);
                parameters.Add("password", password);
                HttpResponseMessage response = await client.PostAsync(AUTH_VINE_PATH, new FormUrlEncodedContent(parameters));
                string json = await response.Content.ReadAsStringAsync();
                // The body is parsed whatever the HTTP status, so a failure is found only through
                // the success flag.
                UserAuthenticationResponse result = await JsonConvert.DeserializeObjectAsync<UserAuthenticationResponse>(json);
                if (result.success)
                {
                    VineAuthState = AuthenticationState.Authenticated;
                    CurrentVineUser = result.data;
                    EasyTracker.GetTracker().SendEvent("User", "Login", "Email", 0);
                    return true;
                }
                throw new Exception(result.error);
            }
        }

        /// <summary>
        /// Expects the caller to have started loginBusy already; it is closed before any prompt and
        /// reopened only for registration.
        /// </summary>
        public async Task<bool> TwitterLogin(XAuthAuthorizer auth, string username)
        {
            VineAuthState = await VineTwtAuth(auth.UserId, auth.Credentials.AccessToken, auth.Credentials.OAuthToken);
            loginBusy.Close();
            // NewUser comes from any unsuccessful VineTwtAuth reply; after a cancelled prompt the
            // state stays NewUser, while a cancelled sign-up resets it to NotAuthenticated.
            if (VineAuthState == AuthenticationState.NewUser)
            {
                MessageBoxResult answer = await MessageBox.ShowAsync("You are about to create a new account associated with your twitter. Do you want to continue?", "New Account", MessageBoxButton.OKCancel);
                if (answer != MessageBoxResult.OK)
                {
                    return false;
                }
                string[] signUp = await ShowSignUpTwt(auth.Credentials.ScreenName);
                // An empty first entry from the flyout counts as a cancelled sign-up.
                if (string.IsNullOrEmpty(signUp[0]))
                {
                    VineAuthState = AuthenticationState.NotAuthenticated;
                    return false;
                }
                loginBusy = BusyIndicator.Start(false, "");
                // The two sign-up values are passed with the same Twitter id and tokens that
                // VineTwtAuth just sent.
                CurrentVineUser = await RegisterWithTwitter(signUp[0], signUp[1], auth.UserId, auth.Credentials.AccessToken, auth.Credentials.OAuthToken);
                VineAuthState = AuthenticationState.Authenticated;
            }
            EasyTracker.GetTracker().SendEvent("User", "Login", "Twitter", 0);
            return true;
        }

        public async Task<XAuthAuthorizer> TwitterAuth(string username, string password)
        {
            XAuthAuthorizer auth = new XAuthAuthorizer
            {
                Credentials = new XAuthCredentials
                {
                    UserName = username,
                    Password = password,
                    ConsumerKey = TWT_CONSUMER_KEY,
                    ConsumerSecret = TWT_CONSUMER_SECRET
                }
            };
            auth.UserAgent = "vine/102 CFNetwork/672.0.2 Darwin/14.0.0";
            // Authorize runs on a background task, so the synchronous xAuth exchange does not
            // block the calling thread.
            await Task.Factory.StartNew(() => auth.Authorize());
            // The follow offer sits inside an empty catch, so a failure in it never stops the
            // authorizer from being returned.
            try
            {
                TwitterContext twitterContext = new TwitterContext(auth);
                // The follow prompt is skipped when the signed-in name is the same account that
                // would be followed.
                if (username != "sample_dev")
                {
                    MessageBoxResult answer = await MessageBox.ShowAsync("Follow the dev on Twitter?", "Stay in touch?", MessageBoxButton.YesNo);
                    if (answer == MessageBoxResult.Yes)
                    {
                        // The callback sends an analytics event only when Twitter reports success.
                        twitterContext.CreateFriendship(null, "sample_dev", true, response =>
                        {
                            if (response.Status == TwitterErrorStatus.Success)
                            {
                                EasyTracker.GetTracker().SendEvent("User", "Follow", "TwitterAdmin", 0);
                            }
                        });
                    }
                }
            }
            catch
            {
            }
            return auth;
        }

        private async Task<AuthenticationState> VineTwtAuth(string twitterId, string twitterOauthSecret, string twitterOauthToken)
        {
            using (HttpClient client = CreateHttpClient())
            {
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("deviceToken", DeviceId);
                parameters.Add("twitterId", twitterId);
                parameters.Add("twitterOauthSecret", twitterOauthSecret);
                parameters.Add("twitterOauthToken", twitterOauthToken);
                HttpResponseMessage response = await client.PostAsync(TWT_AUTH_VINE_PATH, new FormUrlEncodedContent(parameters));
                string json = await response.Content.ReadAsStringAsync();
                UserAuthenticationResponse result = await JsonConvert.DeserializeObjectAsync<UserAuthenticationResponse>(json);
                // Every unsuccessful reply, whatever its cause, is reported as NewUser, and
                // TwitterLogin then offers to create an account.
                if (!result.success)
                {
                    return AuthenticationState.NewUser;
                }
                CurrentVineUser = result.data;
                return AuthenticationState.Authenticated;
            }
        }

        private async Task<string[]> ShowSignUpTwt(string username)
        {
            // Returns whatever string array the flyout yields for the given Twitter screen name.
            return await SignUpFlyout.GetSignUp(username);
        }
    }
}
