/*
 * Walks the visual tree breadth first, yielding descendants of a requested type, and builds name
 * lookup, first-of-type search and a viewport visibility filter for list items on that walk.
 */
using System.Collections.Generic;
using System.Linq;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;

namespace Calsania.WinRT.Helpers
{
    public static class VisualTreeHelperExtensions
    {
        public static IEnumerable<FrameworkElement> GetVisualDescendents(this DependencyObject root)
        {
            return root.GetVisualDescendents<FrameworkElement>();
        }

        /// <summary>
        /// The elements of type T below root in the visual tree, nearest first.
        /// </summary>
        public static IEnumerable<T> GetVisualDescendents<T>(this DependencyObject root, bool includeSelf = false) where T : DependencyObject
        {
            // The root is yielded only when asked for; the queue below starts at it but yields
            // only its children and deeper elements.
            if (includeSelf && root is T)
            {
                yield return (T)root;
            }

            var queue = new Queue<DependencyObject>();
            queue.Enqueue(root);
            // Children are yielded as each parent is dequeued, so all children of one level come
            // before any grandchild; elements of other types are still queued so their descendants
            // are searched.
            while (queue.Count > 0)
            {
                var parent = queue.Dequeue();
                int count = VisualTreeHelper.GetChildrenCount(parent);
                for (int i = 0; i < count; i++)
                {
                    var child = VisualTreeHelper.GetChild(parent, i);
                    if (child is T)
                    {
                        yield return (T)child;
                    }
                    queue.Enqueue(child);
                }
            }
        }

        public static FrameworkElement FindVisualChild(this DependencyObject root, string name)
        {
            // Breadth-first order means a shallower element wins over a deeper one of the same
            // name; null when none match.
            return root.GetVisualDescendents().FirstOrDefault(p => p.Name == name);
        }

        public static T GetFirstDescendantOfType<T>(this DependencyObject root) where T : DependencyObject
        {
            return root.GetVisualDescendents<T>().FirstOrDefault();
        }

        /// <summary>
        /// The items that lie in the viewport along the orientation, top (or left) first.
        /// </summary>
        /// <param name="fullyVisible">Only the items wholly inside the viewport; otherwise those partly inside too.</param>
        public static IEnumerable<ListViewItem> GetVisibleItems(this IEnumerable<ListViewItem> items, FrameworkElement viewport, Orientation orientation, bool fullyVisible)
        {
            bool vertical = orientation == Orientation.Vertical;
            double size = vertical ? viewport.ActualHeight : viewport.ActualWidth;

            // Each item's box is mapped into viewport coordinates and reduced to a start and end
            // along the orientation. For a 500-high viewport, an item spanning 480 to 560 passes
            // the partial test (560 > 0, 480 < 500) but fails the full one (560 > 500).
            return items
                .Select(item => new { Item = item, Bounds = item.TransformToVisual(viewport).TransformBounds(new Rect(0, 0, item.ActualWidth, item.ActualHeight)) })
                .Select(p => new { p.Item, Start = vertical ? p.Bounds.Top : p.Bounds.Left, End = vertical ? p.Bounds.Bottom : p.Bounds.Right })
                .Where(p => fullyVisible ? (p.Start >= 0 && p.End <= size) : (p.End > 0 && p.Start < size))
                .OrderBy(p => p.Start)
                .Select(p => p.Item);
        }
    }
}
