using Calsania.WinRT.API.Models;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Calsania.WinRT.API
{
    public partial class VineClient
    {
        #region Deleting Requests
        /// <summary>
        /// Remove a comment from a post that you have exclusively made (you cannot remove comments of others)
        /// </summary>
        /// <param name="postId">The id of the post the comment is on</param>
        /// <param name="id">The id of the comment</param>
        public async Task DeleteComment(long postId, long id)
        {
            // The comment id is appended as an extra path segment after the formatted post path,
            // and the request is sent as a delete with no body.
            await EasyGetPostOrDelete(string.Format(POST_COMMENT_PATH, postId) + "/" + id,
                isPost: false,
                isDelete: true);
        }
        #endregion

        #region Fetch Requests
        /// <summary>
        /// Gets comments for a specific video.
        /// </summary>
        /// <param name="id">The id of the video</param>
        /// <param name="page">What page to start at, with 0 being the first. Each item is 20 posts. Pass -1 as page to start with
        /// most recent posts, only using the anchor to define the starting point.</param>
        /// <param name="anchor">The start position to load from. Set to null to start from the most recent posts</param>
        /// <param name="size">The number of items to return</param>
        public async Task<Comments> GetComments(long id,
            int page = -1,
            long? anchor = null,
            int size = TIMELINE_SIZE)
        {
            if (IsAuthenticated)
            {
                string path = string.Format(POST_COMMENT_PATH, id);
                // Query parameters are added only when a page is given. With the defaults, the
                // plain path asks for the newest comments.
                if (page != -1 && anchor != -1)
                {
                    path += string.Format("?page={0}&size={1}&anchor={2}", page, size, anchor);
                }
                using (var httpClient = CreateHttpClient())
                {
                    var response = await httpClient.GetAsync(path);
                    string responseStr = await response.Content.ReadAsStringAsync();
                    CommentResponse commentResponse = await JsonConvert.DeserializeObjectAsync<CommentResponse>(responseStr);
                    if (commentResponse.success)
                    {
                        // The records are reversed in place before returning, so callers get them
                        // in the opposite order to the server response.
                        commentResponse.data.records.Reverse();
                        return commentResponse.data;
                    }
                    else
                    {
                        // The server's error text becomes the exception message. A failed response
                        // never returns partial data.
                        throw new Exception(commentResponse.error);
                    }
                }
            }
            // This is reached only when not authenticated, because every branch above either
            // returns or throws.
            throw new Exception("Unauthenticated user.");
        }
        #endregion

        #region Submit Requests
        /// <summary>
        /// Post a comment to a post
        /// </summary>
        /// <param name="id">The id of the post</param>
        /// <param name="comment">The comment</param>
        /// <returns>The created comment's id</returns>
        public async Task<long> PostComment(long id,
            PostComment comment)
        {
            string path = string.Format(POST_COMMENT_PATH, id);
            if (IsAuthenticated)
            {
                using (var httpClient = this.CreateHttpClient())
                {
                    HttpResponseMessage response = null;
                    // The comment is sent as a UTF-8 JSON body.
                    response = await httpClient.PostAsync(path,
                        new StringContent(await JsonConvert.SerializeObjectAsync(comment),
                        System.Text.Encoding.UTF8,
                        "application/json"));
                    string responseStr = await response.Content.ReadAsStringAsync();
                    PostCommentResponse pResponse = await JsonConvert.DeserializeObjectAsync<PostCommentResponse>(responseStr);
                    if (pResponse.success)
                    {
                        // Only the new comment's id is kept, and the rest of the response data is
                        // discarded.
                        return pResponse.data.commentId;
                    }
                    else
                    {
                        throw new Exception(pResponse.error);
                    }
                }
            }
            throw new Exception("Unauthenticated user.");
        }
        #endregion
    }
}
