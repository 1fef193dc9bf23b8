using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Collections.Generic;
using Calsania.WinRT.API.Models;
using Calsania.WinRT.Helpers;
using Newtonsoft.Json;

namespace Calsania.WinRT.API
{
    public partial class VineClient
    {
        /// <summary>
        /// Creates a new Vine account.
        /// </summary>
        /// <param name="username">The username to register on Vine.</param>
        /// <param name="password">The password to register on Vine.</param>
        /// <param name="email">The email to register on Vine.</param>
        /// <param name="phone">The (optional) phone to register on Vine.</param>
        /// <returns>The UserData that corresponds to the new account.</returns>
        public async Task<UserData> RegisterUser(string username, string password, string email, string phone = null)
        {
            // The body is parsed whatever the HTTP status. The success flag decides the outcome.
            // Failure throws with the server's error text, and analytics fire only on success.
            using (var client = CreateHttpClient())
            {
                var data = new Dictionary<string, string>
                {
                    { "locale", CurrentEdition },
                    { "authenticate", "1" },
                    { "password", password },
                    { "email", email },
                    { "username", username }
                };
                // An empty or null phone is omitted instead of sent blank.
                if (!string.IsNullOrEmpty(phone))
                    data.Add("phoneNumber", phone);
                var resp = await client.PostAsync(USERS_BASE_PATH, new FormUrlEncodedContent(data));
                var str = await resp.Content.ReadAsStringAsync();
                var dec = await JsonConvert.DeserializeObjectAsync<UserAuthenticationResponse>(str);
                if (dec.success)
                {
                    GoogleAnalytics.EasyTracker.GetTracker().SendEvent("User", "New", "Email", 0);
                    return dec.data;
                }
                else throw new Exception(dec.error);
            }
        }

        /// <summary>
        /// Creates a new Vine account using Twitter tokens.
        /// </summary>
        /// <param name="username">The username to register on Vine.</param>
        /// <param name="phone">The (optional) phone to register on Vine.</param>
        /// <param name="twitterId">The user's Twitter identifier.</param>
        /// <param name="twitterOauthSecret">The user's Twitter OAuth secret.</param>
        /// <param name="twitterOauthToken">The user's Twitter OAuth token.</param>
        /// <returns>The UserData that corresponds to the new account.</returns>
        public async Task<UserData> RegisterWithTwitter(string username, string phone, string twitterId,
            string twitterOauthSecret, string twitterOauthToken)
        {
            // Same flow as RegisterUser, with Twitter tokens in place of password and email.
            using (var client = CreateHttpClient())
            {
                var data = new Dictionary<string, string>
                {
                    { "locale", CurrentEdition },
                    { "authenticate", "1" },
                    { "twitterId", twitterId },
                    { "twitterOauthSecret", twitterOauthSecret },
                    { "twitterOauthToken", twitterOauthToken },
                    { "username", username }
                };
                // Phone is optional, and empty values are left out.
                if (!string.IsNullOrEmpty(phone))
                    data.Add("phoneNumber", phone);
                var resp = await client.PostAsync(USERS_BASE_PATH, new FormUrlEncodedContent(data));
                var str = await resp.Content.ReadAsStringAsync();
                var dec = await JsonConvert.DeserializeObjectAsync<UserAuthenticationResponse>(str);
                if (dec.success)
                {
                    GoogleAnalytics.EasyTracker.GetTracker().SendEvent("User", "New", "Twitter", 0);
                    return dec.data;
                }
                else throw new Exception(dec.error);
            }
        }

        /// <summary>
        /// Sends a password reset e-mail instructions.
        /// </summary>
        /// <param name="email">The e-mail address to send the instructions to.</param>
        public async Task ResetPassword(string email)
        {
            // The e-mail travels as the Send command's Id and is read back in SendReset. Enter
            // picks Send and Escape picks Cancel.
            var dialog = new Windows.UI.Popups.MessageDialog("Instructions will be sent to your email address.",
                "Reset Password");
            dialog.Commands.Add(new Windows.UI.Popups.UICommand("Send", SendReset, email));
            dialog.Commands.Add(new Windows.UI.Popups.UICommand("Cancel"));
            dialog.DefaultCommandIndex = 0;
            dialog.CancelCommandIndex = 1;
            // Completes when the dialog closes. SendReset is async void, so the reset request is
            // not awaited here.
            await dialog.ShowAsync();
        }

        /// <summary>
        /// Sends a password reset e-mail instruction for a Vine account.
        /// </summary>
        private async void SendReset(Windows.UI.Popups.IUICommand command)
        {
            try
            {
                // URL-encoded because the address is appended to the path, where characters like +
                // and @ must survive. On failure the message is shown and the success dialog is
                // skipped.
                await EasyGetPostOrDelete(USERS_RESET_PATH + WebUtility.UrlEncode(command.Id as string));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Reset Password");
                return;
            }
            var dialog = new Windows.UI.Popups.MessageDialog("A link to reset your password was sent to your email.");
            await dialog.ShowAsync();
        }

        /// <summary>
        /// Retrieves a user profile.
        /// </summary>
        /// <param name="id">The identifier of the user profile to retrieve. This can be 'me'.</param>
        public async Task<UserProfile> GetUserProfile(string id)
        {
            // Throws before any request when not authenticated.
            if (!IsAuthenticated)
                throw new Exception("Unauthenticated user.");
            string path = "https://api.vineapp.com/users/profiles/" + id;
            // "me" uses /users/me instead of /users/profiles/me. E.g. "123" gives
            // .../users/profiles/123.
            if (id == "me")
                path = path.Replace("profiles/", "");
            using (var client = CreateHttpClient())
            {
                var resp = await client.GetAsync(path);
                var str = await resp.Content.ReadAsStringAsync();
                // The success flag, not the HTTP status, decides between returning data and
                // throwing.
                var dec = await JsonConvert.DeserializeObjectAsync<UserResponse>(str);
                if (dec.success)
                {
                    return dec.data;
                }
                else throw new Exception(dec.error);
            }
        }

        /// <summary>
        /// Connects a user to Facebook.
        /// </summary>
        /// <param name="token">The Facebook authentication token.</param>
        public async void ConnectFacebook(string token)
        {
            try
            {
                // async void, so every failure must be handled here. The busy indicator is closed
                // in finally on both paths.
                waiting.UpdateBusyStatus("Connecting...");
                string facebookId = await GetFacebookId(token);
                await UpdateUserProfile(facebookId: facebookId, facebookOauthToken: token);
                // Raised only after the profile update succeeded.
                FinishedFbookAuth?.Invoke(null, null);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Facebook Error");
            }
            finally
            {
                waiting.Close();
            }
        }

        /// <summary>
        /// Retrieves the Facebook ID for the specified token.
        /// </summary>
        /// <param name="token">The Facebook authentication token.</param>
        private async Task<string> GetFacebookId(string token)
        {
            string json;
            string fbUrl =
                "https://graph.facebook.com/me?sdk=ios&migration_bundle=fbsdk%3A20131010&format=json&access_token=" +
                token;
            // A plain HttpClient, so none of CreateHttpClient's settings reach the Graph request.
            // GetStringAsync throws on a non-success status.
            using (var client = new HttpClient())
            {
                json = await client.GetStringAsync(fbUrl);
            }
            var obj = Newtonsoft.Json.Linq.JObject.Parse(json);
            // Returns null when the response has no "id" field.
            return (string)obj["id"];
        }
    }
}
