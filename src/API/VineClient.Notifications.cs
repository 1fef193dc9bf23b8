using Calsania.WinRT.API.Models;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Calsania.WinRT.API
{
    public partial class VineClient
    {
        #region Fetch Requests
        /// <summary>
        /// Gets notifications about activity relative to the current user(such as likes, revines, comments, etc.).
        /// </summary>
        /// <param name="page">What page to start at, with 0 being the first. Each item is 20 posts. Pass -1 as page to start with
        /// most recent posts, only using the anchor to define the starting point.</param>
        /// <param name="anchor">The start position to load from. Set to -1 to start from the most recent posts. **Note** If page and anchor are both -1, all elements on this timeline 
        /// will return.</param>
        /// <param name="size">The number of items to return</param>
        public async Task<Notifications> GetNotifications(int page = -1, long anchor = -1, int size = NOTIFICATIONS_SIZE)
        {
            if (IsAuthenticated)
            {
                using (var httpClient = CreateHttpClient())
                {
                    // This absolute URL is built from the current user's id, so it relies on
                    // CurrentVineUser being set whenever IsAuthenticated is true.
                    string url = string.Format("https://api.vineapp.com/users/{0}/notifications", CurrentVineUser.userId);
                    // If page or anchor is left at -1, no query is added. Per the summary, the
                    // whole timeline is then returned.
                    if (page != -1 && anchor != -1)
                    {
                        url += string.Format("?page={0}&size={1}&anchor={2}", page, size, anchor);
                    }
                    var response = await httpClient.GetAsync(url);
                    string responseStr = await response.Content.ReadAsStringAsync();
                    NotificationResponse notifResponse = await JsonConvert.DeserializeObjectAsync<NotificationResponse>(responseStr);
                    if (notifResponse.success)
                    {
                        // On success, records may still be null, so the loop is guarded.
                        if (notifResponse.data.records != null)
                        {
                            foreach (var rec in notifResponse.data.records)
                            {
                                // Each record gets -1 appended to its first entity's range. This
                                // expects every record to have at least one entity.
                                rec.entities[0].range.Add(-1);
                            }
                        }
                        return notifResponse.data;
                    }
                    else
                    {
                        throw new Exception(notifResponse.error);
                    }
                }
            }
            throw new Exception("Unauthenticated user.");
        }
        #endregion
    }
}
