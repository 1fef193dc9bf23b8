/*
 * Builds relative request paths for the Vine API and sends them through the client's HTTP helpers.
 * Reads such as timelines, comments, likes, revines, searches and editions return deserialized
 * models. Writes such as likes, revines, comments, reports, deletes and new posts go through
 * EasyGetPostOrDelete or the form-posting helper. EasyGetPostOrDelete checks connectivity, picks
 * the HTTP verb and handles failures; for error code 103 it marks the app as banned and calls
 * Logout, which clears the stored user and returns to the main page. Posting a vine takes two
 * calls: UploadVideoAndThumbnail returns the video and thumbnail URLs that PostVine takes as
 * arguments.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Calsania.WinRT.API.Models;
using Calsania.WinRT.Common;
using Calsania.WinRT.Helpers;
using Calsania.WinRT.UserControls;
using HtmlAgilityPack;
using LinqToTwitter;
using Newtonsoft.Json;

namespace Calsania.WinRT.API
{
	/// <summary>
	/// The client class for the Vine application.
	/// </summary>
	public partial class VineClient
	{
        /// <summary>
        /// Gets the timeline for the specified channel or tag, or the popular/promoted posts.
        /// </summary>
        /// <param name="id">channel id</param>
        /// <param name="channel">channel</param>
        /// <param name="tag">tag</param>
        /// <param name="isPopularNow"></param>
        /// <param name="isRising"></param>
        /// <param name="isGraph"></param>
        /// <param name="isChannelPopular"></param>
        /// <param name="page">which page</param>
        /// <param name="anchor"></param>
        /// <param name="size">page size</param>
        /// <returns></returns>
        public async Task<VineTimeline> GetTimeline(long id = -1, int channel = -1, string tag = "", bool isSinglePost = false,
			bool isPopularNow = false, bool isRising = false, bool isGraph = false, bool isChannelPopular = true,
			int page = -1, long? anchor = null, int size = 20, bool showRevines = true)
		{
			// Any failure, whether network, status or parsing, returns an empty VineTimeline, so
			// callers cannot tell an error from an empty result.
			try
			{
				HttpResponseMessage result;

				var url = "timelines/";

				// The path is chosen in this priority order: a single post, then popular, then
				// graph, then a channel's popular or recent list.
				if (isSinglePost)
					url += $"posts/{id}";
				else if (isPopularNow)
					url += "popular";
				else if (isGraph)
					url += "graph";
                else if (channel != -1)
                    url += $"channels/{channel}/{(isChannelPopular ? "popular" : "recent")}";

                // A page number takes precedence, and the anchor is only sent when no page is
                // given.
                if (page != -1)
					url += $"?page={page}&size={size}";
				else
				{
					url += $"?size={size}";
					if (anchor != null)
						url += $"&anchor={anchor}";
				}

				// Rising and tag timelines replace the whole path but keep the query from '?'. For
				// example, tag "cats" with size 20 and anchor 5 first gives
				// "timelines/?size=20&anchor=5" and then "timelines/tags/cats?size=20&anchor=5".
				if (isRising)
					url = "timelines/channels/-1/rising" + url.Substring(url.IndexOf('?'));

				else if (tag != "")
					url = "timelines/tags/" + tag + url.Substring(url.IndexOf('?'));

                result = await CreateHttpClient().GetAsync(url);

				var json = await result.Content.ReadAsStringAsync();
				return VineTimeline.FromJson(json);
			}
			catch
			{
				return new VineTimeline();
			}
		}

		public async Task Logout()
		{
			// The busy indicator is opened before the server call and closed only after
			// navigation.
			var busy = BusyIndicator.Start(false, "");
            try
            {
			    // Server-side logout failures are swallowed so that the local sign-out below
			    // always runs.
			    await EasyGetPostOrDelete(AUTH_VINE_PATH, false, true);
            }
            catch { }

			ApplicationSettings.RemoveSetting("vineCurrentUser", true);
			CurrentVineUser = null;
			VineAuthState = AuthenticationState.NotAuthenticated;
            // The root frame is read before the flyouts are closed, and the app then navigates to
            // MainPage.
            var rootFrame = Window.Current.Content as Frame;
			HelperEvents.CloseAllFlyouts();
			rootFrame.Navigate(typeof(MainPage));
			busy.Close();
            // The main view model is cleared last, after navigation has started.
            App.mainViewModel = null;
		}

		public async Task DeleteVine(long id)
		{
			// With isPost false and isDelete true, the helper sends an HTTP DELETE.
			await EasyGetPostOrDelete($"posts/{id}", isPost: false, isDelete: true);
		}

		public async Task<Comments> GetComments(long id, int page = -1, long? anchor = null, int size = 20)
		{
			// With the default size the '?' is already present, so the anchor and page parameters
			// are joined with '&'. For example, id 7 with anchor 99 gives
			// "timelines/posts/7/comments?size=20&anchor=99".
			var url = $"timelines/posts/{id}/comments";
			if (size != -1)
				url += $"?size={size}";

			if (anchor != null)
				url += $"&anchor={anchor}";

			if (page != -1)
				url += $"&page={page}";

			return await EasyDownloadJsonFromPath<Comments>(url);
		}

		public async Task<long> PostComment(long id, PostComment comment)
		{
			// The text is sent as the form field "body", and the new comment's id is read from the
			// response's commentId.
			return (await EasyDownloadDataFromPath<Comment>($"posts/{id}/comments", new FormUrlEncodedContent(new [] { new KeyValuePair<string, string>("body", comment.body) }))).commentId;
		}

		public async Task<Users> GetLikes(long id, int page = -1, long anchor = -1, int size = 20)
		{
			var url = $"timelines/posts/{id}/likes";

			if (size != -1)
				url += $"?size={size}";

			if (anchor != -1)
				url += $"&anchor={anchor}";

			if (page != -1)
				url += $"&page={page}";

			return await EasyDownloadJsonFromPath<Users>(url);
		}

		public async Task PostLike(long id, bool isDislike = false)
		{
			// A like sends POST and a dislike sends DELETE to the same path.
			await EasyGetPostOrDelete($"posts/{id}/likes", !isDislike, isDislike);
		}

		public async Task<Users> GetRevines(long id, int page = -1, long anchor = -1, int size = 20)
		{
			var url = $"timelines/posts/{id}/revines";

			if (size != -1)
				url += $"?size={size}";

			if (anchor != -1)
				url += $"&anchor={anchor}";

			if (page != -1)
				url += $"&page={page}";

			return await EasyDownloadJsonFromPath<Users>(url);
		}

		public async Task<long> PostRevine(long id, long repostId = 0)
		{
			// repostId is sent as a form field and defaults to "0". The returned id is read from
			// the Comment model's commentId.
			var content = new KeyValuePair<string, string>("repostId", repostId.ToString());
			return (await EasyDownloadDataFromPath<Comment>($"posts/{id}/revines", new FormUrlEncodedContent(new[] { content }))).commentId;
		}

		public async Task ReportPost(long id)
		{
			// Sends a POST with an empty string body.
			await EasyGetPostOrDelete($"posts/{id}/report", true);
		}

		/// <summary>
		/// Share a vine to various areas.
		/// </summary>
		/// <param name="id">post id to share</param>
		/// <param name="message">message to use with share</param>
		/// <param name="isFbook">true if sharing to facebook, false if sharing to twitter</param>
		public async Task SharePost(long id, string message, bool isFbook = false)
		{
		}

		public async Task<UserSearch> SearchUser(string query, int page = -1, long? anchor = null, int size = 20)
		{
			// The query is escaped because it becomes a path segment, not a query parameter.
			var url = $"users/search/{Uri.EscapeDataString(query)}?size={size}";
			if (anchor != null)
				url += $"&anchor={anchor}";
			if (page != -1)
				url += $"&page={page}";
			return await EasyDownloadJsonFromPath<UserSearch>(url);
		}

		public async Task<TagSearch> SearchTag(string query, int page = -1, long? anchor = null, int size = 20)
		{
			var url = $"tags/search/{Uri.EscapeDataString(query)}?size={size}";
			if (anchor != null)
				url += $"&anchor={anchor}";
			if (page != -1)
				url += $"&page={page}";
            return await EasyDownloadJsonFromPath<TagSearch>(url);
        }

		private async Task EasyGetPostOrDelete(string url, bool isPost = true, bool isDelete = false)
		{
			// When offline, a message is shown and the method returns without throwing, so callers
			// proceed as if the call succeeded.
			if (UpdatesHelper.IsConnectedToInternet())
			{
				var httpClient = CreateHttpClient();
				HttpResponseMessage response = null;

				try
				{
					// isPost is checked first, so it wins over isDelete; when neither is set, a
					// GET is sent.
					if (isPost)
					{
						response = await httpClient.PostAsync(url, new StringContent(""));
					}
					else if (isDelete)
					{
						response = await httpClient.DeleteAsync(url);
					}
					else
					{
						response = await httpClient.GetAsync(url);
					}

					// Turns a non-success status into an HttpRequestException so the catch below
					// can inspect the error body.
					response.EnsureSuccessStatusCode();
				}
				catch (HttpRequestException e)
				{
					LogService.Log($"Vine Exception: {e}");
					// A null response means the request never got a reply, so there is no body to
					// parse.
					if (response == null)
						throw;

					var deserializedErrors = JsonConvert.DeserializeObject<Error>((await response.Content.ReadAsStringAsync()));

					// Error code 103 sets the banned flag and logs out; the exception is still
					// rethrown afterwards.
					if (deserializedErrors != null && deserializedErrors.errorCode == 103) // You've been permanently banned from Vine
					{
						App.IsPermenantlyBanned = true;
						await Logout();
					}
					throw;
				}
			}
			else
			{
				MessageBox.Show("There is no internet connectivity");
			}
		}

		/// <summary>
		/// Gets the editions of vine.
		/// </summary>
		/// <returns></returns>
		public async Task<List<Edition>> GetEditions()
		{
			// Editions come from an absolute URL rather than a relative path, passed with the
			// extra true flag.
			var response = await EasyDownloadJsonFromPath<Editions>("https://vine.co/st/editions.json", true);
			// The user's edition is kept if it appears in the list, otherwise it falls back to
			// extraDefault. For example, a stored edition missing from the list becomes
			// extraDefault.
			CurrentVineUser.edition = response.editions.FirstOrDefault(p => p.editionId == CurrentVineUser.edition)?.editionId ?? response.extraDefault;

			return response.editions;
		}

		/// <summary>
		/// Posts a vine
		/// </summary>
		/// <param name="description">description of content</param>
		/// <param name="vidUrl">video file url</param>
		/// <param name="thumbUrl">thumbnail of video url</param>
		/// <param name="postToFacebook"></param>
		/// <param name="postToTwitter"></param>
		/// <returns></returns>
		public async Task<long> PostVine(string description, string vidUrl, string thumbUrl, bool? postToFacebook, bool? postToTwitter)
		{
			// Every field is sent, even the empty post_id and location. Null share flags become
			// false, and bool.ToString yields "True" or "False".
			var kv = new List<KeyValuePair<string, string>>();
			kv.Add(new KeyValuePair<string, string>("post_id", ""));
			kv.Add(new KeyValuePair<string, string>("video_url", vidUrl));
			kv.Add(new KeyValuePair<string, string>("thumbnail_url", thumbUrl));
			kv.Add(new KeyValuePair<string, string>("description", description));
			kv.Add(new KeyValuePair<string, string>("channel", CurrentVineUser.channel.ToString()));
			kv.Add(new KeyValuePair<string, string>("share_twitter", (postToTwitter ?? false).ToString()));
			kv.Add(new KeyValuePair<string, string>("share_facebook", (postToFacebook ?? false).ToString()));
			kv.Add(new KeyValuePair<string, string>("location", ""));

			// The new post's id is read through the Comment model's commentId.
			return (await EasyDownloadDataFromPath<Comment>("posts", new FormUrlEncodedContent(kv))).commentId;
		}

		public async Task<KeyValuePair<string, string>> UploadVideoAndThumbnail(Stream video, Stream thumnail)
		{
			// When offline, a pair of nulls is returned instead of throwing.
			if (!UpdatesHelper.IsConnectedToInternet())
			{
				MessageBox.Show("There is no internet connectivity");
				return new KeyValuePair<string, string>(null, null);
			}

			// Uses the media client and sends both streams as multipart parts named "videoData"
			// and "thumbnailData".
			var httpClient = CreateMediaHttpClient();
			var content = new MultipartFormDataContent();
			content.Add(new StreamContent(video), "videoData", "videoData");
			content.Add(new StreamContent(thumnail), "thumbnailData", "thumbnailData");
			var post = await httpClient.PostAsync("upload/video", content);

            try
            {
                // A failed upload is logged and rethrown, so no URLs are returned.
                post.EnsureSuccessStatusCode();
            }
            catch(Exception ex)
            {
                LogService.Log($"Vine Upload Exception: {ex}");
                throw;
            }
			var responseString = await post.Content.ReadAsStringAsync();
			// The URLs sit under the response's data object. The key of the returned pair is the
			// video URL and the value is the thumbnail URL.
			var upload = JsonConvert.DeserializeObject<Upload>(responseString).data;
			return new KeyValuePair<string, string>(upload.videoUrl, upload.thumbnailUrl);
		}
	}
}
