/*
 * Renders post text into a RichTextBlock as plain runs and hyperlinks. SetCalsaniaText first
 * rewrites the content, wrapping each entity's range in a pair of markers with the entity link
 * prefixed, plus a "B" flag for three-element ranges. It then strips tag-like spans and walks the
 * marker matches, adding the text between them with AppendText and the link labels with
 * AppendLink. AppendLink stores the target Uri on the hyperlink through InlineTag, and the click
 * handler reads it back and passes it to ProtocolNavigationHelper.OpenUri.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Calsania.WinRT.API.Models;
using Calsania.WinRT.Helpers;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Media;

namespace Calsania.WinRT.Helpers
{
    public static class CalsaniaRichTextBlockExtensions
    {
        public static void SetCalsaniaText(this RichTextBlock richTextBlock, string content, List<Entity> entities)
        {
            richTextBlock.Blocks.Clear();

            int rangeOffset = 0;
            // The marker is built once per call, so the wrapping, the regex and the later Replace
            // all use the same string, for example "CALSANIA_WRAP123" on day 123. The lazy group
            // makes each match span a single marker pair.
            string wrapMarker = "CALSANIA_WRAP" + DateTime.Now.DayOfYear;
            Regex urlPattern = new Regex(wrapMarker + "(.*?)" + wrapMarker, RegexOptions.IgnoreCase | RegexOptions.Multiline);

            if (entities != null && entities.Count > 0)
            {

                // Entities go left to right because each wrap inserts text; rangeOffset counts the
                // characters inserted so far, so later range values still line up with the grown
                // string.
                entities = entities.OrderBy(p => p.range[0]).ToList();

                foreach (var entity in entities)
                {
                    string splitStart = "";
                    string middleContent = content;

                    // Take out first half of content string if we are more than 0 into the string.
                    if (entity.range[0] != 0)
                    {
                        splitStart = content.Substring32(0, entity.range[0] + rangeOffset);
                        middleContent = middleContent.Substring(splitStart.Length);
                    }

                    // Take out second half of content string and if we aren't trying to sub content that doesn't exist
                    string splitEnd = "";
                    var charIndex = System.Globalization.StringInfo.ParseCombiningCharacters(content);
                    // range[1] is mapped through the text element start indexes, and the cut
                    // begins one character past the start of element rt; when rt is beyond the
                    // last element, the whole remainder stays in the middle.
                    int rt = entity.range[1] + rangeOffset - 1;
                    int splitStartIndex = charIndex.Length > rt ? charIndex[rt] + 1 : content.Length;
                    int lengthLeftToSplit = content.Length - splitStartIndex;
                    if (lengthLeftToSplit != 0)
                    {
                        splitEnd = content.Substring(splitStartIndex, lengthLeftToSplit);
                        middleContent = middleContent.Substring(0, middleContent.Length - splitEnd.Length);
                    }

                    // For tags in hashtags we need to add 2 to range offset
                    int bitsToAdd = 0;
                    // Three-element ranges get the "|B|" prefix, which the match loop reads back
                    // to render the label in semibold.
                    if (entity.range.Count == 3)
                    {
                        bitsToAdd = 2;
                        middleContent = entity.link + "|B|" + middleContent;
                    }
                    else
                    {
                        middleContent = entity.link + "|" + middleContent;
                    }
                    content = splitStart + wrapMarker + middleContent + wrapMarker + splitEnd;

                    // Each wrap adds two markers, the link and one "|" separator, plus "B|" when
                    // bold. With a 16-character marker and a 20-character link that is 32 + 20 + 1
                    // = 53, or 55 when bold.
                    rangeOffset = rangeOffset + (wrapMarker.Length * 2) + entity.link.Length + 1 + bitsToAdd;
                }
            }

            int position = 0;
            Regex stripHTML = new Regex("<[^>]*>");
            // Each pass removes the first span from "<" to the next ">" until none is left. This
            // runs after the wrapping, so the entity ranges index the text as it was before tags
            // were removed.
            while (stripHTML.IsMatch(content))
            {
                Match htmlMatch = stripHTML.Match(content);
                content = content.Remove(htmlMatch.Index, htmlMatch.Length);
            }

            // Find all URIs within the string
            foreach (Match match in urlPattern.Matches(content))
            {
                // Skips a match that begins inside text that has already been appended.
                if (match.Index < position)
                    continue;

                // Append the text that came before the URI
                richTextBlock.AppendText(content.Substring(position, match.Index - position));

                position = match.Index + match.Length;

                // Determine if we need to wrap our URI in parenthesis
                string entityString = match.Value;

                bool hasOpening = entityString.StartsWith("(");
                bool hasClosing = entityString.EndsWith(")");

                if (hasOpening)
                {
                    entityString = entityString.Remove(0, 1);

                    richTextBlock.AppendText("(");
                }

                if (hasClosing)
                {
                    entityString = entityString.Remove(entityString.Length - 1, 1);
                }

                try
                {
                    entityString = entityString.Replace(wrapMarker, "");

                    var splitString = entityString.Split('|');
                    var url = splitString[0];
                    var remove = url + "|";

                    bool bold = splitString.Count() > 2 && splitString[1] == "B";
                    if (bold)
                    {
                        remove = remove + "B|";
                    }
                    entityString = entityString.Replace(remove, "");

                    // Add the URI formatted link
                    richTextBlock.AppendLink(entityString, bold, new Uri(url));
                }
                catch
                {
                    // Reached when, for example, the link is not an absolute URI and new Uri
                    // throws; the label has already lost its prefix, so it shows as plain text.
                    richTextBlock.AppendText(entityString);
                }


                if (hasClosing)
                {
                    richTextBlock.AppendText(")");
                }
            }

            // Append the remaining text
            if (position < content.Length)
            {
                richTextBlock.AppendText(content.Substring(position));
            }
        }

        /// <summary>
        /// Adds a Run to the last block if that block is a Paragraph and starts a new Paragraph
        /// otherwise, so successive calls keep filling one paragraph.
        /// </summary>
        public static void AppendText(this RichTextBlock richTextBlock, string text)
        {
            Paragraph paragraph;
            if (richTextBlock.Blocks.Count == 0 || ((paragraph = richTextBlock.Blocks[richTextBlock.Blocks.Count - 1] as Paragraph) == null))
            {
                paragraph = new Paragraph();
                richTextBlock.Blocks.Add(paragraph);
            }

            InlineCollection inlines = paragraph.Inlines;
            inlines.Add(new Run
            {
                Text = text
            });
        }

        public static void AppendLink(this RichTextBlock richTextBlock, string text, bool bold = false, Uri uri = null)
        {
            Paragraph paragraph;
            if (richTextBlock.Blocks.Count == 0 || ((paragraph = richTextBlock.Blocks[richTextBlock.Blocks.Count - 1] as Paragraph) == null))
            {
                paragraph = new Paragraph();
                richTextBlock.Blocks.Add(paragraph);
            }

            Run run = new Run() { Text = text };
            // The link colour comes from the application resource with this key, so that resource
            // must exist for links to render.
            Hyperlink link = new Hyperlink() { Foreground = (SolidColorBrush)Application.Current.Resources["CalsaniaGreenBrush"] };
            link.Click += link_Click;
            if (bold == true)
            {
                run.FontWeight = Windows.UI.Text.FontWeights.SemiBold;
            }
            // Keeping the Uri on the hyperlink lets the single shared click handler recover which
            // target was pressed.
            InlineTag.SetTag(link, uri);
            link.Inlines.Add(run);
            paragraph.Inlines.Add(link);
        }

        private static void link_Click(object sender, Windows.UI.Xaml.Documents.HyperlinkClickEventArgs e)
        {
            Hyperlink link = sender as Hyperlink;
            // The Uri is null when AppendLink was called without one.
            Uri uri = InlineTag.GetTag(link) as Uri;

            ProtocolNavigationHelper.OpenUri(uri);
        }
    }
}
