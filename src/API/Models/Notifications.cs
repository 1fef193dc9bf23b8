/*
 * One page of notification records with count, size, anchor and nullable next and previous page
 * numbers, wrapped in the standard response envelope.
 */
using System.Collections.Generic;

namespace Calsania.WinRT.API.Models
{
    public class Notifications
    {
        public int count { get; set; }
        public List<Notification> records { get; set; }
        public int? nextPage { get; set; }
        public int anchor { get; set; }
        public int? previousPage { get; set; }
        public int size { get; set; }
        public string anchorStr { get; set; }
    }

    public class NotificationResponse : BaseResponse
    {
        public Notifications data { get; set; }
    }
}
