/*
 * Shows a web page in a flyout window: it navigates to the given URL when constructed and drives a
 * progress bar from the web view's navigation events, and a failed navigation stops the bar and
 * shows a message.
 */
using Calsania.WinRT.Helpers;
using Windows.UI.Xaml.Controls;

namespace Calsania.WinRT.UserControls
{
    public sealed partial class WebFlyout: FlyoutWindow
    {
        public WebFlyout(string url)
        {
            InitializeComponent();
            // Navigation starts only after InitializeComponent has created webBrowser.
            webBrowser.Navigate(new System.Uri(url));
        }

        private void webBrowser_NavigationStarting(WebView sender, WebViewNavigationStartingEventArgs args)
        {
            progressBar.IsIndeterminate = true;
        }

        private void webBrowser_NavigationCompleted(WebView sender, WebViewNavigationCompletedEventArgs args)
        {
            progressBar.IsIndeterminate = false;
        }

        private void webBrowser_NavigationFailed(object sender, WebViewNavigationFailedEventArgs e)
        {
            progressBar.IsIndeterminate = false;
            MessageBox.Show("Problem connecting...");
        }
    }
}
