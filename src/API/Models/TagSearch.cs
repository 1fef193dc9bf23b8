/*
 * Paged tag search results: each record pairs an optional tag id with its text, and the page
 * carries count, size, and nullable anchor and page numbers.
 */
using System.Collections.Generic;

namespace Calsania.WinRT.API.Models
{
    public class TagRecord
    {
        public long? tagId { get; set; }
        public string tag { get; set; }
    }

    public class TagSearch
    {
        public int count { get; set; }
        public List<TagRecord> records { get; set; }
        public int? nextPage { get; set; }
        public int? anchor { get; set; }
        public int? previousPage { get; set; }
        public int size { get; set; }
    }

    public class TagSearchResponse : BaseResponse
    {
        public TagSearch data { get; set; }
    }
}
