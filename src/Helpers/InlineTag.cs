/*
 * Gives any dependency object an attached value of any type, null by default. AppendLink uses it
 * to carry a hyperlink's target Uri to the click handler.
 */
using Windows.UI.Xaml;

namespace Calsania.WinRT.Helpers
{
    public class InlineTag
    {
        public static readonly DependencyProperty TagProperty =
                DependencyProperty.RegisterAttached("Tag", typeof(object),
                typeof(InlineTag), new PropertyMetadata(null));

        public static void SetTag(DependencyObject element, object value)
        {
            element.SetValue(TagProperty, value);
        }

        public static object GetTag(DependencyObject element)
        {
            return element.GetValue(TagProperty);
        }
    }
}
