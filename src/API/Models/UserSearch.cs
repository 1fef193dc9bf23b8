/*
 * One page of user search results reusing UserRecord, with count, size, and nullable anchor and
 * page numbers, inside the standard response envelope.
 */
using System.Collections.Generic;

namespace Calsania.WinRT.API.Models
{
    public class UserSearch
    {
        public int count { get; set; }
        public List<UserRecord> records { get; set; }
        public int? nextPage { get; set; }
        public int? anchor { get; set; }
        public int? previousPage { get; set; }
        public int size { get; set; }
    }

    public class UserSearchResponse : BaseResponse
    {
        public UserSearch data { get; set; }
    }
}
