using Calsania.WinRT.API.Models;
using System;
using System.Threading.Tasks;

namespace Calsania.WinRT.API
{
    public partial class VineClient
    {
        #region Deleting Requests
        /// <summary>
        /// Delete a post that you created exclusively. The post will not exist on the site anymore. If you
        /// made a comment and revined it, then deleted the post, the comment and revine will also not exist
        /// anymore. This cannot be undone.
        /// </summary>
        /// <param name="id">The id of the post</param>
        public async Task DeletePost(long id)
        {
            // The post id is concatenated straight onto POST_PATH and sent as a delete with no
            // body.
            await EasyGetPostOrDelete(POST_PATH + id,
                isPost: false,
                isDelete: true);
        }
        #endregion
    }
}
