using System;
using Windows.System;

namespace Calsania.WinRT.Helpers
{
    public static class ProtocolNavigationHelper
    {
        #region Command Launching

        /// <summary>
        /// The method that is to be called when pressing a protocol link.
        /// </summary>
        public static event EventHandler OnLinkLaunch;

        #endregion

        public static void OpenNewPost()
        {
            var uri = new Uri("vine://new-post/");
            OpenUri(uri);
        }

        public static void OpenProfile(long id)
        {
            Uri uri = new Uri("vine://user-id/" + id);
            OpenUri(uri);
        }

        public static void OpenTag(string tag)
        {
            Uri uri = new Uri("vine://tag/" + tag);
            OpenUri(uri);
        }

        public static void OpenFollowing(long id)
        {
            var uri = new Uri("vine://following/" + id);
            OpenUri(uri);
        }

        public static void OpenFollowers(long id)
        {
            var uri = new Uri("vine://followers/" + id);
            OpenUri(uri);
        }

        public static void OpenLikes(long id)
        {
            var uri = new Uri("vine://likes/" + id);
            OpenUri(uri);
        }

        public static void OpenRevines(long id)
        {
            var uri = new Uri("vine://revines/" + id);
            OpenUri(uri);
        }

        public static void OpenComments(long id)
        {
            var uri = new Uri("vine://comments/" + id);
            OpenUri(uri);
        }

        public static void OpenCommentsForReply(long id)
        {
            // Uses the same comments path as OpenComments; only the query marks reply mode.
            var uri = new Uri("vine://comments/" + id + "?reply=true");
            OpenUri(uri);
        }

        public static async void OpenUri(Uri uri)
        {
            // Copying the event into a local means a handler removed between the null check and
            // the call cannot cause a null invocation.
            var eventHandler = OnLinkLaunch;
            if (eventHandler != null)
            {
                eventHandler(uri, EventArgs.Empty);
            }

            // Because the method is async void, callers return before the launch finishes and
            // cannot observe its result or any exception.
            await Launcher.LaunchUriAsync(uri);
        }
    }
}
