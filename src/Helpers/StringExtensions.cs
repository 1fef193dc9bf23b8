using System.Globalization;

namespace Calsania.WinRT.Helpers
{
    public static class StringExtensions
    {
        /// <summary>
        /// Substring where start and length count text elements (a surrogate pair or a combined character is one).
        /// </summary>
        public static string Substring32(this string text, int start, int length)
        {
            var charIndex = StringInfo.ParseCombiningCharacters(text);
            // Indices past the last text element clamp to the end of text. For example,
            // "abc".Substring32(1, 5) gives "bc" instead of throwing.
            int startIndex = charIndex.Length > start ? charIndex[start] : text.Length;
            int end = start + length;
            int endIndex = charIndex.Length > end ? charIndex[end] : text.Length;
            return text.Substring(startIndex, endIndex - startIndex);
        }
    }
}
