using Calsania.WinRT.API.Models;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Calsania.WinRT.API
{
    public partial class VineClient
    {
        #region Submit Requests
        /// <summary>
        /// Follow a given user or username
        /// </summary>
        /// <param name="user">The id of the user to follow or username as string with @ before name.</param>
        public async Task FollowUser(object user)
        {
            // The "{0}" placeholder is left for EasyGetFollowUser to fill with user, which may be
            // a numeric id or an "@"-prefixed name.
            await EasyGetFollowUser(FOLLOW_PATH + "{0}",
                user,
                getClient: false,
                follow: true);
        }
        #endregion

        #region Deleting Requests
        /// <summary>
        /// Unfollow a given user or username
        /// </summary>
        /// <param name="user">The id of the user to unfollow or username as string with @ before name.</param>
        public async Task UnfollowUser(object user)
        {
            // This follows the same pattern as FollowUser, passing the unfollow flag instead of
            // follow.
            await EasyGetFollowUser(UNFOLLOW_PATH + "{0}",
                user,
                getClient: false,
                unfollow: true);
        }
        #endregion

        #region Fetch Requests
        /// <summary>
        /// Returns true or false if the current user follows the provided user or username
        /// </summary>
        /// <param name="user">The id of the user to follow or username as string with @ before name.</param>
        public async Task<bool> GetFollowingStatus(object user)
        {
            // Unlike follow and unfollow, getClient is left at its default here, and isBoolean
            // asks the helper for the status as a bool.
            return await EasyGetFollowUser(FOLLOWING_PATH + "{0}", user, isBoolean: true);
        }
        /// <summary>
        /// Gets a specific user by id. 
        /// </summary>
        /// <param name="id">
        /// The id of the user. 
        /// </param>
        public async Task<Users> GetUser(long id)
        {
            return await EasyGetUser(id);
        }
        /// <summary>
        /// Gets a specific user by username. 
        /// </summary>
        /// <param name="username">
        /// The username of the user. DO NOT INCLUDE THE @ SIGN.
        /// </param>
        public async Task<Users> GetUser(string username)
        {
            // The named argument routes the string to the username parameter, so the name goes
            // without the @ that the follow methods accept.
            return await EasyGetUser(username: username);
        }
        #endregion
    }
}
