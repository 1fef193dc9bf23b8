/*
 * Defines an attached string property that rebuilds a RichTextBlock's contents whenever its value
 * changes. Non-blank text is rendered together with the entity list read from the block's Tag, and
 * blank or null text empties the block; on any other element the value is only stored.
 */
using System.Collections.Generic;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace Calsania.WinRT.Helpers
{
    public class CalsaniaRichText
    {
        public static readonly DependencyProperty CalsaniaTextProperty =
            DependencyProperty.RegisterAttached("CalsaniaText", typeof(string), typeof(CalsaniaRichText), new PropertyMetadata(string.Empty, CalsaniaTextCallback));

        public static void SetCalsaniaText(DependencyObject element, string value)
        {
            element.SetValue(CalsaniaTextProperty, value);
        }

        public static string GetCalsaniaText(DependencyObject element)
        {
            return (string)element.GetValue(CalsaniaTextProperty);
        }

        private static void CalsaniaTextCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var richTextBlock = d as RichTextBlock;
            if (richTextBlock != null)
            {
                string content = e.NewValue as string;
                if (!string.IsNullOrWhiteSpace(content))
                {
                    // The entities come from Tag, so Tag must be set before the text changes for
                    // links to appear; a Tag of any other type gives null and plain text.
                    richTextBlock.SetCalsaniaText(content, richTextBlock.Tag as List<API.Models.Entity>);
                }
                else
                {
                    richTextBlock.Blocks.Clear();
                }
            }
        }
    }
}
