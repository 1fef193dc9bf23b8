/*
 * Handles sign-in and account creation for the service, plus a password reset dialog and a profile
 * lookup. Twitter xAuth authorization comes first and produces an authorizer.
 * AuthenticateTwitterUser then posts the Twitter values to the service and stores the returned
 * user in CurrentVineUser. If the service rejects the account, it reports NewUser and leaves
 * registration to the caller, which can use either the Twitter or the email variant.
 * GetUserProfile only runs once IsAuthenticated holds.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

using Windows.UI.Popups;

using GoogleAnalytics;
using LinqToTwitter;

using Calsania.WinRT.Network;
using Calsania.WinRT.API.Models;
using Calsania.WinRT.Helpers;
using Calsania.WinRT.UserControls;

namespace Calsania.WinRT.API
{
    public partial class VineClient
    {
        #region Static

        /// <summary>
        /// Fills xAuth credentials from the given username and password plus the app's consumer key
        /// and secret. The blocking Authorize call runs on a separate task and is awaited, and any
        /// exception it throws reaches the caller because it sits outside the try.
        /// </summary>
        public static async Task<XAuthAuthorizer> GetXAuthTwitterAuthorization(string username, string password)
        {
            var authorizer = new XAuthAuthorizer
            {
                Credentials = new XAuthCredentials
                {
                    UserName = username,
                    Password = password,
                    ConsumerKey = TWT_CONSUMER_KEY,
                    ConsumerSecret = TWT_CONSUMER_SECRET,
                }
            };

            authorizer.UserAgent = "vine/102 CFNetwork/672.0.2 Darwin/14.0.0";

            await Task.Factory.StartNew(() => authorizer.Authorize());

            // Only the optional follow prompt is guarded, so a failure in the dialog or the follow
            // request is swallowed and the authorized result is still returned.
            try
            {
                var twitterCtx = new TwitterContext(authorizer);

                // Every account except the named handle is asked once. The follow request is fired
                // with an empty callback, and its outcome is never checked.
                if (username != "Syletra")
                {
                    // Follow dev
                    if ((await MessageBox.ShowAsync("Follow the dev on Twitter?", "Stay in touch?", MessageBoxButton.YesNo)) == MessageBoxResult.Yes)
                        twitterCtx.CreateFriendship(null, "Syletra", true, response => { });
                }
            }
            catch { }

            return authorizer;
        }

        /// <summary>
        /// Sends the device id with the three Twitter values as form data. The HTTP status is not
        /// inspected; only the JSON success flag decides the result.
        /// </summary>
        public async Task<AuthenticationState> AuthenticateTwitterUser(string twitterId, string twitterOauthSecret, string twitterOauthToken)
        {
            using (var http = CreateHttpClient())
            {
                // Use form-urlencoded data

                var content = new Dictionary<string, string>();
                content.Add("deviceToken", this.DeviceId);
                content.Add("twitterId", twitterId);
                content.Add("twitterOauthSecret", twitterOauthSecret);
                content.Add("twitterOauthToken", twitterOauthToken);

                var response = await http.PostAsync(TWT_AUTH_VINE_PATH, new FormUrlEncodedContent(content));

                var str = await response.Content.ReadAsStringAsync();

                var authResult = await Newtonsoft.Json.JsonConvert.DeserializeObjectAsync<UserAuthenticationResponse>(str);

                // A rejection is reported as NewUser rather than thrown, and CurrentVineUser keeps
                // its earlier value in that case.
                if (!authResult.success)
                    return AuthenticationState.NewUser;

                CurrentVineUser = authResult.data;

                return AuthenticationState.Authenticated;
            }
        }
        /// <summary>
        /// Registers a new account from Twitter values, with the authenticate flag set to 1 and the
        /// locale taken from CurrentEdition. The returned user is handed back without being stored
        /// in CurrentVineUser.
        /// </summary>
        public async Task<UserData> RegisterWithTwitterInfo(string username, string phone, string twitterId, string twitterOauthSecret, string twitterOauthToken)
        {
            using (var http = CreateHttpClient())
            {
                // Use form-urlencoded data

                var content = new Dictionary<string, string>();
                content.Add("locale", CurrentEdition);
                content.Add("authenticate", "1");
                content.Add("twitterId", twitterId);
                content.Add("twitterOauthSecret", twitterOauthSecret);
                content.Add("twitterOauthToken", twitterOauthToken);
                content.Add("username", username);

                // The phone field is left out entirely when null or empty, not sent blank.
                if (!string.IsNullOrEmpty(phone))
                    content.Add("phoneNumber", phone);
         
                var response = await http.PostAsync(USERS_BASE_PATH, new FormUrlEncodedContent(content));

                var postStr = await response.Content.ReadAsStringAsync();

                var result = await Newtonsoft.Json.JsonConvert.DeserializeObjectAsync<UserAuthenticationResponse>(postStr);

                // On success an analytics event is logged with category User, action New, label
                // Twitter and value 0. On failure an Exception carrying the server's error text is
                // thrown.
                if (result.success)
                {
                    EasyTracker.GetTracker().SendEvent(
                        "User",
                        "New",
                        "Twitter",
                        0
                    );

                    return result.data;
                }

                throw new Exception(result.error);
            }
        }
        /// <summary>
        /// Follows the same steps as the Twitter registration but sends password and email instead
        /// of the Twitter values, and labels its analytics event Email.
        /// </summary>
        public async Task<UserData> CreateEmailUser(string username, string password, string email, string phone)
        {
            using (var http = CreateHttpClient())
            {
                // Use form-urlencoded data

                var content = new Dictionary<string, string>();
                content.Add("locale", CurrentEdition);
                content.Add("authenticate", "1");
                content.Add("password", password);
                content.Add("email", email);
                content.Add("username", username);

                if (!string.IsNullOrEmpty(phone))
                    content.Add("phoneNumber", phone);

                var response = await http.PostAsync(USERS_BASE_PATH, new FormUrlEncodedContent(content));

                var postStr = await response.Content.ReadAsStringAsync();

                var result = await Newtonsoft.Json.JsonConvert.DeserializeObjectAsync<UserAuthenticationResponse>(postStr);

                if (result.success)
                {
                    EasyTracker.GetTracker().SendEvent(
                        "User",
                        "New",
                        "Email",
                        0
                    );

                    return result.data;
                }

                throw new Exception(result.error);
            }
        }

        public static async Task ResetPassword(string email)
        {
            // The email travels as the Send command's Id, and this handler reads it back and
            // URL-encodes it onto the reset path. The confirmation dialog appears only after the
            // request has completed.
            UICommandInvokedHandler reset = async (IUICommand command) => 
            {
                await Network.HttpUtils.EasyGetPostOrDelete(USERS_RESET_PATH + WebUtility.UrlEncode(command.Id as string), false, false); 

                var msg = new MessageDialog("A link to reset your password was sent to your email.");
                await msg.ShowAsync();
            };

            var dlg = new MessageDialog("Instructions will be sent to your email address.", "Reset Password");
            dlg.Commands.Add(new UICommand("Send", reset, email));
            dlg.Commands.Add(new UICommand("Cancel"));
            // Send is the default command at index 0, and Cancel at index 1 is what the dismiss
            // action picks. Cancel has no handler, so choosing it sends nothing.
            dlg.DefaultCommandIndex = 0;
            dlg.CancelCommandIndex = 1;

            await dlg.ShowAsync();
        }

        public async Task<string[]> GetSignUp(string username)
        {
            // Used for validation
            return await SignUpFlyout.GetSignUp(username);
        }

        /// <summary>
        /// Throws before any request when IsAuthenticated is false. For example, an id of 42
        /// requests .../users/profiles/42, while "me" drops the profiles/ segment and requests
        /// .../users/me.
        /// </summary>
        public async Task<UserProfile> GetUserProfile(string id)
        {
            if (!IsAuthenticated)
                throw new Exception("Unauthenticated user.");

            var url = "https://api.vineclient.example/users/profiles/" + id;

            if (id == "me")
                url = url.Replace("profiles/", "");

            using (var http = CreateHttpClient())
            {
                var response = await http.GetAsync(url);

                var str = await response.Content.ReadAsStringAsync();

                var prof = await Newtonsoft.Json.JsonConvert.DeserializeObjectAsync<UserResponse>(str);

                // As in the calls above, only the JSON success flag decides between returning the
                // profile and throwing with its error text.
                if (prof.success)
                    return prof.data;
                else
                    throw new Exception(prof.error);
            }
        }
        #endregion
    }
}
