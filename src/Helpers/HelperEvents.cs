using System;

namespace Calsania.WinRT.Helpers
{
    public static class HelperEvents
    {
        /// <summary>
        /// Number of flyouts currently open. It never goes below zero, because CloseFlyout only
        /// decrements while the count is positive.
        /// </summary>
        private static int openFlyouts = 0;

        /// <summary>
        /// Raised when a flyout is opened.
        /// </summary>
        public static event EventHandler FlyoutOpened;

        /// <summary>
        /// Raised when the last open flyout is closed.
        /// </summary>
        public static event EventHandler NoMoreFlyout;

        /// <summary>
        /// Raised to ask every open flyout to close.
        /// </summary>
        public static event EventHandler FlyoutCloseRequested;

        public static void OpenFlyout()
        {
            openFlyouts++;
            if (FlyoutOpened != null)
            {
                FlyoutOpened(null, EventArgs.Empty);
            }
        }

        public static void CloseFlyout()
        {
            if (openFlyouts > 0)
            {
                openFlyouts--;
            }
            // NoMoreFlyout fires on every close that leaves the count at zero, including a close
            // when nothing was open.
            if (openFlyouts == 0 && NoMoreFlyout != null)
            {
                NoMoreFlyout(null, EventArgs.Empty);
            }
        }

        public static void CloseAllFlyouts()
        {
            if (FlyoutCloseRequested != null)
            {
                FlyoutCloseRequested(null, EventArgs.Empty);
            }
        }
    }
}
