/*
 * Collects sign-up details in a flyout and hands them back to an awaiting caller. Each static
 * GetSignUp overload shows the flyout and completes a task when SignUpComplete fires. The username
 * overload uses the short name-and-phone form and yields its strings, while the other uses the
 * full form and yields whether registration succeeded. The done buttons check input before raising
 * the event, the back button raises it with empty strings, and the link handlers open terms and
 * privacy pages tagged with the client's current edition.
 */
using Calsania.WinRT.API;
using Calsania.WinRT.API.Models;
using Calsania.WinRT.Common;
using Calsania.WinRT.Helpers;
using System;
using System.Threading.Tasks;
using Windows.System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;

namespace Calsania.WinRT.UserControls
{
    public sealed partial class SignUpFlyout : FlyoutWindow
    {
        public SignUpFlyout()
        {
            InitializeComponent();
        }

        public static Task<string[]> GetSignUp(string username)
        {
            var tcs = new TaskCompletionSource<string[]>();

            var flyout = new SignUpFlyout();

            // Shows the short form, hides the full one and prefills the name box with the given
            // username.
            flyout.twtSignUp.Visibility = Visibility.Visible;
            flyout.eSignUp.Visibility = Visibility.Collapsed;
            flyout.nameTextBox.Text = username;
            flyout.Show();
            flyout.SignUpComplete += (s, e) =>
            {
                flyout.Close();
                // The sender carries the result: name and phone from the short form, or four empty
                // strings from the back button.
                tcs.SetResult((string[])s);
            };

            return tcs.Task;
        }

        public static Task<bool> GetSignUp()
        {
            var tcs = new TaskCompletionSource<bool>();

            var flyout = new SignUpFlyout();

            flyout.Show();
            flyout.SignUpComplete += (s, e) =>
            {
                flyout.Close();
                // Only a bool sender counts as a result, so the back button's string array
                // completes the task with false.
                if (s is bool)
                {
                    tcs.SetResult((bool)s);
                }
                else
                {
                    tcs.SetResult(false);
                }
            };

            return tcs.Task;
        }

        private void twtDoneButton_Click(object sender, RoutedEventArgs e)
        {
            // The order is name, then phone, which is what the username overload's caller
            // receives.
            var s = new string[] { nameTextBox.Text, phoneBox.Text };
            if (string.IsNullOrEmpty(nameTextBox.Text))
            {
                Helpers.MessageBox.Show("Please enter a name.");
                return;
            }
            SignUpComplete(s, null);
        }

        private void terms_Click(object sender, RoutedEventArgs e)
        {
            ProtocolNavigationHelper.OpenUri(new Uri("https://twitter.com/tos?ed=" + App.vineClient.CurrentEdition));
        }

        private void privacy_Click(object sender, RoutedEventArgs e)
        {
            ProtocolNavigationHelper.OpenUri(new Uri("https://twitter.com/privacy?ed=" + App.vineClient.CurrentEdition));
        }

        private void vTerms_Click(object sender, RoutedEventArgs e)
        {
            ProtocolNavigationHelper.OpenUri(new Uri("https://vine.co/terms?ed=" + App.vineClient.CurrentEdition));
        }

        private void vPrivacy_Click(object sender, RoutedEventArgs e)
        {
            ProtocolNavigationHelper.OpenUri(new Uri("https://vine.co/privacy?ed=" + App.vineClient.CurrentEdition));
        }

        public event EventHandler SignUpComplete;

        private void FlyoutWindow_BackButtonClick(object sender, RoutedEventArgs e)
        {
            // Four empty strings tell the caller that the user backed out.
            var s = new string[] { "", "", "", "" };
            if (SignUpComplete != null)
            {
                SignUpComplete(s, null);
            }
        }

        private async void doneButton_Click(object sender, RoutedEventArgs e)
        {
            var s = new string[] { eNameTextBox.Text, ePassBox.Password, emailBox.Text, ePhoneBox.Text };
            if (string.IsNullOrEmpty(eNameTextBox.Text))
            {
                MessageBox.Show("Please enter a name.");
                return;
            }
            if (string.IsNullOrEmpty(emailBox.Text))
            {
                MessageBox.Show("Please enter a valid email.");
                return;
            }
            // A password under eight characters stops here, so a seven-character entry shows the
            // message and nothing is sent.
            if (ePassBox.Password.Length < 8)
            {
                MessageBox.Show("Password must be 8 characters or longer.");
                return;
            }
            if (string.IsNullOrEmpty(s[0]))
            {
                return;
            }

            var busy = BusyIndicator.Start(false, "");

            try
            {
                // Arguments follow the array's order: name, password, email, phone. The auth state
                // and local user change only after registration returns.
                App.vineClient.CurrentVineUser = await App.vineClient.RegisterUser(s[0], s[1], s[2], s[3]);
                App.vineClient.VineAuthState = AuthenticationState.Authenticated;
                App.vineClient.UpdateCurrentLocalUser();
                busy.Close();
                HelperEvents.CloseAllFlyouts();
                this.SignUpComplete(true, null);
            }
            catch
            {
                busy.Close();
                // The busy indicator is closed before rethrowing, so a failed registration doesn't
                // leave it open.
                throw;
            }
        }
        private void text_KeyDown(object sender, KeyRoutedEventArgs e)
        {
            // A repeat count of zero ignores auto-repeat from a held Enter key, so one press
            // submits once.
            if (e.Key == VirtualKey.Enter && e.KeyStatus.RepeatCount == 0)
            {
                this.doneButton_Click(null, null);
            }
        }
    }
}
