/*
 * Result of a revine request: the new repost id, the post id and the creation time, inside the
 * standard envelope.
 */
namespace Calsania.WinRT.API.Models
{
    public class RepostResults
    {
        public long repostId { get; set; }
        public long postId { get; set; }
        public string created { get; set; }
    }

    public class RevineResponse : BaseResponse
    {
        public RepostResults data { get; set; }
    }
}
