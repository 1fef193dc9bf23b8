/*
 * Uploads a video and its thumbnail and publishes a post for them. UploadAsync sends the video and
 * then the thumbnail with two PUT requests and returns the keys from each response's X-Upload-Key
 * header. PublishAsync posts a JSON new-post request and returns the new post id. Each method
 * opens and disposes its own HttpClient from CreateHttpClient.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Windows.UI.Popups;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.InteropServices.WindowsRuntime;
using System.IO;
using Newtonsoft.Json;
using Calsania.WinRT.API.Models;

namespace Calsania.WinRT.API {
    public partial class VineClient {
        public async Task<long> PublishAsync(string description, string vidUrl, string thumbUrl, bool? postToFacebook = null, bool? postToTwitter = null) {
            // Checked before any request, so an unauthenticated call sends nothing.
            if (!IsAuthenticated) { throw new Exception("Unauthenticated user."); }
            using (var client = CreateHttpClient())
            {
                var req = new NewPostRequest() {
                    description = description,
                    videoUrl = vidUrl,
                    thumbnailUrl = thumbUrl,
                    postToFacebook = postToFacebook, 
                    postToTwitter = postToTwitter,
                    entities = new List<Entity>()
                };
                var json = await JsonConvert.SerializeObjectAsync(req);
                // Cuts POST_PATH at its last slash, so "a/posts/x" becomes "a/posts"; with no
                // slash, LastIndexOf gives -1 and Remove throws.
                var res = await client.PostAsync(POST_PATH.Remove(POST_PATH.LastIndexOf("/")), new StringContent(json, Encoding.UTF8, "application/json"));
                json = await res.Content.ReadAsStringAsync();
                // The outcome comes only from the body's success flag; the HTTP status code is not
                // read.
                var response = await JsonConvert.DeserializeObjectAsync<NewPostResponse>(json);
                if (response.success) {
                    return response.data.postId;
                }
                else {
                    // The server's error text becomes the exception message.
                    throw new Exception(response.error);
                }
            }
        }

        public async Task<KeyValuePair<string, string>> UploadAsync(Stream video, Stream thumnail) {
            string vidUploadKey = "";
            string picUploadKey = "";
            using (var client = CreateHttpClient())
            {
                // The video goes first; if it fails, the thumbnail is never sent.
                var res = await client.PutAsync(UPLOAD_VIDEO_PATH, CreateStreamContent(video, "video/mp4"));
                if (res.Headers.Contains("X-Upload-Key")) {
                    // Takes the first value if the header repeats.
                    vidUploadKey = res.Headers.GetValues("X-Upload-Key").First();
                }
                else {
                    throw new Exception("Failed to upload video.");
                }

                res = await client.PutAsync(UPLOAD_THUMB_PATH, CreateStreamContent(thumnail, "image/jpeg"));
                if (res.Headers.Contains("X-Upload-Key")) {
                    picUploadKey = res.Headers.GetValues("X-Upload-Key").First();
                }
                else {
                    throw new Exception("Failed to upload picture.");
                }
            }
            // Key holds the video upload key and Value holds the thumbnail key.
            return new KeyValuePair<string, string>(vidUploadKey, picUploadKey);
        }
    }
}
