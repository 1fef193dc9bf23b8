using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace Calsania.WinRT.Helpers
{
    public static class MediaHelper
    {
        /// <summary>
        /// Pauses every video below root and marks it paused (Tag), so scrolling does not start it again.
        /// </summary>
        public static void PauseAll(DependencyObject root)
        {
            // Walks the whole visual tree below root breadth first, so nested videos are reached
            // as well.
            foreach (var video in root.GetVisualDescendents<MediaElement>())
            {
                video.Pause();
                video.Tag = "paused";
            }
        }
    }
}
