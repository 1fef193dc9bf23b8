/*
 * Shapes for the comment endpoints: a paged comment-list response, the body sent when posting a
 * comment, and the id and creation time returned for the new comment.
 */
using System.Collections.Generic;

namespace Calsania.WinRT.API.Models
{
    /// <summary>
    ///     /timelines/posts/{postId}/comments
    /// </summary>
    public class CommentResponse : BaseResponse
    {
        public Comments data { get; set; }
    }


    /// <summary>
    ///     /posts/{postId}/comments
    /// </summary>

    public class PostComment
    {
        /// <summary>
        /// The comment text plus the entities, such as mentions, that point into it by character
        /// range.
        /// </summary>
        public string comment { get; set; }
        public List<Entity> entities { get; set; }
    }

    public class CreatedComment
    {
        public long commentId { get; set; }
        public string created { get; set; }
    }

    public class PostCommentResponse : BaseResponse
    {
        public CreatedComment data { get; set; }
    }


}
