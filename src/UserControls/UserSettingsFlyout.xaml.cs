/*
 * Builds a settings flyout that shows a user's profile through a ViewModels.UserModel bound as
 * DataContext and pushes each edit to the server through App.vineClient. Text fields are saved
 * when they lose focus. The local model is changed only after the server call returns, and the box
 * is reset to the stored value on failure. Avatar and social-account buttons toggle
 * IsAvatarUploading or the connected flags around their async work. The remaining buttons open
 * child flyouts, mail or web links, or log the user out.
 */
using System;
using Calsania.WinRT.API;
using Calsania.WinRT.API.Models;
using Calsania.WinRT.Helpers;
using Windows.UI;
using Windows.UI.Xaml;

namespace Calsania.WinRT.UserControls
{
    public sealed partial class UserSettingsFlyout : FlyoutWindow
    {
        /// <summary>
        /// Single model shared by every handler; the XAML bindings read the same instance through
        /// DataContext, so assigning to vM.User fields is what refreshes the view.
        /// </summary>
        ViewModels.UserModel vM;

        public UserSettingsFlyout(UserProfile user)
        {
            // InitializeComponent must run before DataContext is set, since it creates the
            // elements the bindings attach to.
            this.InitializeComponent();
            vM = new ViewModels.UserModel(user);
            DataContext = vM;
        }

        private void avatarButton_Click(object sender, RoutedEventArgs e)
        {
            // The menu is rebuilt on every click, so its items always reflect the current
            // avatarUrl rather than the state when the flyout opened.
            var picMenu = new Windows.UI.Xaml.Controls.MenuFlyout();

            var existingButton = new Windows.UI.Xaml.Controls.MenuFlyoutItem()
            {
                Text = "Choose existing photo"
            };
            existingButton.Click += (sender1, e1) =>
            {
                EditAvatar(true);
            };

            var newButton = new Windows.UI.Xaml.Controls.MenuFlyoutItem()
            {
                Text = "Take new photo"
            };
            newButton.Click += (sender1, e1) =>
            {
                EditAvatar(false);
            };

            var removeButton = new Windows.UI.Xaml.Controls.MenuFlyoutItem()
            {
                Text = "Remove photo",
                Foreground = new Windows.UI.Xaml.Media.SolidColorBrush(Colors.Red)
            };
            // IsAvatarUploading is set before the request and cleared after the try/catch, so the
            // busy state ends whether the server call succeeds or fails.
            removeButton.Click += async (sender1, e1) =>
            {
                vM.IsAvatarUploading = true;
                try
                {
                    await App.vineClient.UpdateUserProfile(avatarUrl: "");
                    // After the server accepts the empty avatar URL, the local value becomes
                    // "default", so the next menu built by this handler leaves out the remove
                    // item.
                    vM.User.avatarUrl = "default";
                }
                catch
                {
                    MessageBox.Show("Failed to remove avatar photo.");
                }
                vM.IsAvatarUploading = false;
            };

            picMenu.Items.Add(existingButton);
            picMenu.Items.Add(newButton);

            // The remove option appears only when the current URL does not contain "default", i.e.
            // when a custom photo is set.
            if (!vM.User.avatarUrl.Contains("default"))
            {
                picMenu.Items.Add(removeButton);
            }

            picMenu.ShowAt(sender as Windows.UI.Xaml.FrameworkElement);
        }

        /// <summary>
        /// Chooses picker or camera from the flag, then copies the returned URL into the local
        /// profile; no profile update request is sent from this method.
        /// </summary>
        private async void EditAvatar(bool existing = false)
        {
            vM.IsAvatarUploading = true;
            string avatarUrl = "";
            if (existing)
            {
                avatarUrl = await App.vineClient.SelectImageFromPicker();
            }
            else
            {
                avatarUrl = await App.vineClient.SelectImageFromCamera();
            }
            try
            {
                // A null or empty result, such as a cancelled selection, leaves the existing
                // avatarUrl unchanged.
                if (!string.IsNullOrEmpty(avatarUrl))
                {
                    vM.User.avatarUrl = avatarUrl;
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, "Opps, there was a problem updating your avatar photo.");
            }
            vM.IsAvatarUploading = false;
        }

        private async void usernameTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var textbox = sender as Windows.UI.Xaml.Controls.TextBox;
            // Runs only when the text differs from the stored username, so leaving the box
            // unedited sends no request.
            if (textbox.Text != vM.User.username)
            {
                // Bounds are inclusive: "ab" (length 2) is rejected and restored, "abc" (length 3)
                // or a 32-character name goes to the server.
                if (textbox.Text.Length < 3 || textbox.Text.Length > 32)
                {
                    var dialog = new Windows.UI.Popups.MessageDialog("Usernames must be between 3 and 32 characters.");
                    await dialog.ShowAsync();
                    textbox.Text = vM.User.username;
                    return;
                }
                try
                {
                    await App.vineClient.UpdateUserProfile(username: textbox.Text);
                    // The model takes the new name only after the server call completes, so
                    // vM.User.username always holds the last accepted value that the catch branch
                    // restores.
                    vM.User.username = textbox.Text;
                }
                catch (Exception exc)
                {
                    MessageBox.Show(exc.Message);
                    textbox.Text = vM.User.username;
                }
            }
        }
        /// <summary>
        /// Same save-on-blur pattern as the username box, without a length rule: any changed text,
        /// including an empty string, is sent.
        /// </summary>
        private async void aboutTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var textbox = sender as Windows.UI.Xaml.Controls.TextBox;
            if (textbox.Text != vM.User.description)
            {
                try
                {
                    await App.vineClient.UpdateUserProfile(description: textbox.Text);
                    vM.User.description = textbox.Text;
                }
                catch (Exception exc)
                {
                    MessageBox.Show(exc.Message);
                    textbox.Text = vM.User.description;
                }
            }
        }
        /// <summary>
        /// Saves the location on blur; a rejected update puts the stored location back into the
        /// box.
        /// </summary>
        private async void locationTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var textbox = sender as Windows.UI.Xaml.Controls.TextBox;
            if (textbox.Text != vM.User.location)
            {
                try
                {
                    await App.vineClient.UpdateUserProfile(location: textbox.Text);
                    vM.User.location = textbox.Text;
                }
                catch (Exception exc)
                {
                    MessageBox.Show(exc.Message);
                    textbox.Text = vM.User.location;
                }
            }
        }
        /// <summary>
        /// Saves the email on blur; resetPassButton_Click later sends whatever value this field
        /// last stored.
        /// </summary>
        private async void emailTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var textbox = sender as Windows.UI.Xaml.Controls.TextBox;
            if (textbox.Text != vM.User.email)
            {
                try
                {
                    await App.vineClient.UpdateUserProfile(email: textbox.Text);
                    vM.User.email = textbox.Text;
                }
                catch (Exception exc)
                {
                    MessageBox.Show(exc.Message);
                    textbox.Text = vM.User.email;
                }
            }
        }
        /// <summary>
        /// Saves the phone number on blur with the same send, store, or restore-on-error steps.
        /// </summary>
        private async void phoneTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var textbox = sender as Windows.UI.Xaml.Controls.TextBox;
            if (textbox.Text != vM.User.phoneNumber)
            {
                try
                {
                    await App.vineClient.UpdateUserProfile(phoneNumber: textbox.Text);
                    vM.User.phoneNumber = textbox.Text;
                }
                catch (Exception exc)
                {
                    MessageBox.Show(exc.Message);
                    textbox.Text = vM.User.phoneNumber;
                }
            }
        }

        private async void resetPassButton_Click(object sender, RoutedEventArgs e)
        {
            // Uses the email held in the model, so an address edited but not yet blurred is not
            // the one used.
            await App.vineClient.ResetPassword(vM.User.email);
        }

        private void contentButton_Click(object sender, RoutedEventArgs e)
        {
            // The content flyout receives the same UserProfile instance, so changes it makes to
            // the user are seen by this flyout's model.
            var flyout = new UserControls.SettingsFlyout.ContentFlyout(vM.User);
            flyout.Show();
        }

        private void regionButton_Click(object sender, RoutedEventArgs e)
        {
            var flyout = new UserControls.SettingsFlyout.RegionFlyout();
            flyout.Show();
        }

        private void findButton_Click(object sender, RoutedEventArgs e)
        {
        }

        private void emailButton_Click(object sender, RoutedEventArgs e)
        {
            // Only argument index 1 is used by the format, so the mail body starts with the
            // user-id link built from userId; for userId 123 the body begins with the link ending
            // in "/123".
            string url = string.Format("mailto:?subject=Follow me on Vine&body={1}", vM.User.username, "vine://user-id/" + vM.User.userId);
            // Line breaks are URL-encoded so that the mail client receives them as newlines inside
            // the mailto body.
            url = url + System.Net.WebUtility.UrlEncode("\n___\n");
            url = url + "Don't have Vine?  Get the app for iOS and Android here:  " + System.Net.WebUtility.UrlEncode("\n");
            url = url + "https://get.vine.co/" + System.Net.WebUtility.UrlEncode("\n\n");
            url = url + "Or for Windows and Windows Phone here:" + System.Net.WebUtility.UrlEncode("\n") + "https://download-page.example/";
            Helpers.ProtocolNavigationHelper.OpenUri(new Uri(url));
        }

        private async void twitterButton_Click(object sender, RoutedEventArgs e)
        {
            // The connected flag decides the action: connected means ask to disconnect, otherwise
            // start the connect flow.
            if (vM.User.twitterConnected)
            {
                var result = await Calsania.WinRT.Helpers.MessageBox.ShowAsync("Are you sure you want to continue?", "Disconnect Twitter?", Helpers.MessageBoxButton.OKCancel);
                if (result != Helpers.MessageBoxResult.OK) return;
                // The flag is cleared before the request so the UI updates at once; the catch sets
                // it back to true if the server call fails.
                vM.User.twitterConnected = false;
                try
                {
                    await App.vineClient.UpdateUserProfile(twitterId: "", twitterOauthToken: "", twitterOauthSecret: "");
                }
                catch
                {
                    vM.User.twitterConnected = true;
                    MessageBox.Show("Failed to disconnect Twitter.");
                }
            }
            else
            {
                try
                {
                    var on = await App.vineClient.ConnectTwitter();
                    // The flag takes the value ConnectTwitter returns, so a connect that reports
                    // false leaves it unset.
                    vM.User.twitterConnected = on;
                }
                catch (Exception exc)
                {
                    MessageBox.Show(exc.Message);
                }
            }
        }

        private async void facebookButton_Click(object sender, RoutedEventArgs e)
        {
            if (!vM.User.facebookConnected)
            {
                // The handler is declared as null first so the lambda can name itself and
                // unsubscribe, making it run once per connect attempt.
                EventHandler connected = null;
                connected = (sender1, e1) =>
                {
                    App.vineClient.FinishedFbookAuth -= connected;
                    // facebookConnected becomes true only when FinishedFbookAuth fires, not when
                    // VineStartFbookAuth returns.
                    vM.User.facebookConnected = true;
                };
                App.vineClient.FinishedFbookAuth += connected;
                App.vineClient.VineStartFbookAuth();
            }
            else
            {
                var result = await Calsania.WinRT.Helpers.MessageBox.ShowAsync("Are you sure you want to continue?", "Disconnect Facebook?", Helpers.MessageBoxButton.OKCancel);
                if (result != Helpers.MessageBoxResult.OK)
                    return;

                // Same approach as the Twitter disconnect: clear the flag first, restore it and
                // show a message if clearing the stored ids and token fails.
                vM.User.facebookConnected = false;

                try
                {
                    await App.vineClient.UpdateUserProfile(facebookId: "", facebookOauthToken: "");
                }
                catch
                {
                    vM.User.facebookConnected = true;
                    MessageBox.Show("Failed to disconnect Facebook.");
                }
            }
        }

        private void feedbackButton_Click(object sender, RoutedEventArgs e)
        {
            Calsania.WinRT.Helpers.ProtocolNavigationHelper.OpenUri(new Uri("mailto:feedback@support.example?subject=Calsania Feedback"));
        }
        private void tosButton_Click(object sender, RoutedEventArgs e)
        {
            // The client's CurrentEdition is appended as the ed query parameter so the terms page
            // matches that edition.
            Calsania.WinRT.Helpers.ProtocolNavigationHelper.OpenUri(new Uri("https://vine.co/terms?ed=" + App.vineClient.CurrentEdition));
        }
        private void privacyButton_Click(object sender, RoutedEventArgs e)
        {
            // Same as the terms link, with CurrentEdition passed as the ed parameter of the
            // privacy page.
            Calsania.WinRT.Helpers.ProtocolNavigationHelper.OpenUri(new Uri("https://vine.co/privacy?ed=" + App.vineClient.CurrentEdition));
        }

        private async void logOutButton_Click(object sender, RoutedEventArgs e)
        {
            // Only awaits the client's Logout; this flyout does not close itself or clear vM
            // afterward.
            await App.vineClient.Logout();
        }
    }
}
