/*
 * Shows a person's profile in a flyout, with an options menu for anyone other than the signed-in
 * user. The menu lets the user block or unblock, report as spam, show or hide reposts, and share
 * the profile by email. The constructor binds a ProfileModel for the given id as DataContext, and
 * the menu handler later reads that model's User. Each toggle item's label comes from the user's
 * current flag when the menu is built. Its handler flips that flag only after the client call
 * returns without error, so the next opening shows the opposite label.
 */
using Calsania.WinRT.API.Models;
using Calsania.WinRT.Helpers;
using Calsania.WinRT.ViewModels;
using System;
using System.Net;
using Windows.System;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;

namespace Calsania.WinRT.UserControls
{
    public partial class PersonViewFlyout : FlyoutWindow
    {
        public PersonViewFlyout(long userId)
        {
            this.InitializeComponent();
            var userModel = new ProfileModel();
            this.DataContext = userModel;
            userModel.LoadViewModel(userId);
            // The options button is made visible only for other users, so the signed-in user never
            // gets a menu to block or report themselves.
            if (userId != App.vineClient.CurrentVineUser.userId)
            {
                this.OptionButtonVisibility = Visibility.Visible;
            }
        }

        private void FlyoutWindow_OptionButtonClick(object sender, RoutedEventArgs e)
        {
            // User is read once per click, so every label and handler in this menu works on the
            // same object.
            var user = (this.DataContext as ProfileModel).User;

            MenuFlyout menu = new MenuFlyout();

            string strBlockUser = "Block this person";
            if (user.blocking)
            {
                strBlockUser = "Unblock this person";
            }

            MenuFlyoutItem menuitemBlockUser = new MenuFlyoutItem()
            {
                Text = strBlockUser,
                Foreground = new SolidColorBrush(Colors.Red)
            };
            menuitemBlockUser.Click += async (sender1, e1) =>
            {
                try
                {
                    // The current blocking flag is passed with both ids, and the flag is flipped
                    // only after the call succeeds, so a failed call leaves label and state
                    // unchanged.
                    await App.vineClient.BlockUser(App.vineClient.CurrentVineUser.userId, user.userId, user.blocking);
                    user.blocking = !user.blocking;
                    System.Diagnostics.Debug.WriteLine("BlockUser call complete");
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine("Error: {0}", ex.Message);
                    MessageBox.Show(ex.Message);
                }
            };
            menu.Items.Add(menuitemBlockUser);

            MenuFlyoutItem menuitemSpam = new MenuFlyoutItem()
            {
                Text = "Report as spam"
            };
            menuitemSpam.Click += async (sender1, e1) =>
            {
                try
                {
                    // Reporting changes no local state, so this item's label is always the same.
                    await App.vineClient.ReportUser(user.userId);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine("Error: {0}", ex.Message);
                    MessageBox.Show(ex.Message);
                }
            };
            menu.Items.Add(menuitemSpam);

            string strReposts = "Show revines";
            if(user.repostsEnabled)
            {
                strReposts = "Hide revines";
            }
            MenuFlyoutItem menuitemReposts = new MenuFlyoutItem()
            {
                Text = strReposts
            };
            menuitemReposts.Click += async (sender1, e1) =>
            {
                try
                {
                    // Like blocking, the current flag is sent and then toggled only on success.
                    await App.vineClient.RepostFollow(user.userId, user.repostsEnabled);
                    user.repostsEnabled = !user.repostsEnabled;

                    System.Diagnostics.Debug.WriteLine("FollowRevines call complete");
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine("Error: {0}", ex.Message);
                    MessageBox.Show(ex.Message);
                }
            };
            menu.Items.Add(menuitemReposts);

            MenuFlyoutItem menuitemShare = new MenuFlyoutItem()
            {
                Text = "Share this profile"
            };
            menuitemShare.Click += async(sender1, e1) =>
                {
                    try
                    {
                        // The line breaks in the body are URL-encoded because the whole string
                        // becomes a mailto URI.
                        Uri url = new Uri("mailto:?subject=Check out " + user.username + " on Vine!&body=" + "vine://user-id/" + user.userId + WebUtility.UrlEncode("\n___\n") + "Don't have Vine?  Get the app for iOS and Android here:  " + WebUtility.UrlEncode("\n") + "https://get.vine.co/" + WebUtility.UrlEncode("\n\n") + "Or for Windows and Windows Phone here:" + WebUtility.UrlEncode("\n") + "https://app-download.example/");
                        await Launcher.LaunchUriAsync(url);
                    }
                    catch (Exception ex)
                    {
                        // Unlike the other items, a failed launch is only written to debug output
                        // and no message box is shown.
                        System.Diagnostics.Debug.WriteLine("Error: {0}", ex.Message);
                    }
                };
            menu.Items.Add(menuitemShare);

            // The menu is anchored to the element that raised the click.
            menu.ShowAt(sender as FrameworkElement);
        }
    }
}
