/*
 * Shows a login popup and turns its outcome into a task: GetLogin creates the flyout, reveals
 * either the Twitter or the email sign-in panel, and completes the returned task when
 * LoginCompleted fires. The event's sender carries the credentials as an email/password pair. Both
 * login buttons, and Enter in their text fields, go through Login, which checks the password
 * before raising the event and closing. The back button raises the event with an empty pair
 * instead.
 */
using Calsania.WinRT.Helpers;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Documents;

namespace Calsania.WinRT.UserControls
{
    public sealed partial class LoginFlyout
    {
        public LoginFlyout(bool useTwitter = false)
        {
            this.InitializeComponent();
        }

        public event EventHandler LoginCompleted;


        public static Task<KeyValuePair<string, string>> GetLogin(bool useTwitter)
        {
            var tcs = new TaskCompletionSource<KeyValuePair<string, string>>();

            var popup = new LoginFlyout(useTwitter);
            if (useTwitter) {
                popup.twtSignIn.Visibility = Windows.UI.Xaml.Visibility.Visible;
            } else {
                popup.emailSignIn.Visibility = Windows.UI.Xaml.Visibility.Visible;
            }

            popup.Show();
            // The sender is cast back to the pair that Login passes. The event is raised only from
            // user actions, so subscribing after Show still catches it.
            popup.LoginCompleted += (s, e) => tcs.SetResult((KeyValuePair<string, string>)s);

            return tcs.Task;
        }


        private void loginButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            var email = emailTextBox.Text;
            var pass = passwordBox.Password;

            // The Twitter path skips this format check; both paths still need a non-blank password
            // in Login.
            if (!validEmail(email)) {
                Helpers.MessageBox.Show("Please enter a valid email.");
                return;
            }

            Login(email, pass);
        }
        
        private void Login(string email, string password)
        {
            // Any exception from raising the event or closing is swallowed, and one more close is
            // attempted so the popup does not stay open.
            try {
                if (string.IsNullOrWhiteSpace(password)) {
                    Helpers.MessageBox.Show("Please enter a password.");
                } else {
                    // The credentials travel as the sender, not as event args, and GetLogin relies
                    // on that cast.
                    LoginCompleted.Invoke(new KeyValuePair<string, string>(email, password), null);
                    this.Close();
                }
            } catch {
                try {
                    this.Close();
                } catch { }
            }
        }

        private bool validEmail(string email)
        {
            int atLocation = email.IndexOf("@");
            int dotLocation = email.LastIndexOf(".");
            return atLocation >= 1 && dotLocation >= atLocation + 2 && dotLocation + 2 < email.Length;
        }

        private void FlyoutWindow_BackButtonClick(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            // Completes the GetLogin task with default(KeyValuePair), so key and value are both
            // null. This method itself does not call Close.
            LoginCompleted.Invoke(default(KeyValuePair<string, string>), null);
        }

        /// <summary>
        /// Any non-empty text is sent to ResetPassword without the validEmail check. Empty or
        /// missing input only shows a message.
        /// </summary>
        private async void resetButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            var inputTextDialog = new WinRTXamlToolkit.Controls.InputDialog();
            inputTextDialog.Background = new Windows.UI.Xaml.Media.SolidColorBrush(Windows.UI.Colors.White);

            var email = await inputTextDialog.ShowAsync("Reset Password", "Enter your email address", new string[] { "Ok" });

            if (!string.IsNullOrEmpty(email))
            {
                // reset password
                await App.vineClient.ResetPassword(email);
            }
            else
            {
                Helpers.MessageBox.Show("Invalid email.");
            }
        }

        private void terms_Click(Hyperlink sender, HyperlinkClickEventArgs args)
        {
            // The current edition is appended as the "ed" query value.
            ProtocolNavigationHelper.OpenUri(new Uri("https://twitter.com/tos?ed=" + App.vineClient.CurrentEdition));

        }

        private void privacy_Click(Hyperlink sender, HyperlinkClickEventArgs args)
        {
            ProtocolNavigationHelper.OpenUri(new Uri("https://twitter.com/privacy?ed=" + App.vineClient.CurrentEdition));
        }

        /// <summary>
        /// The user field is passed as the key of the pair just like the email field, with no
        /// format check.
        /// </summary>
        private void twtLoginButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            var email = twtUserTextBox.Text;
            var pass = twtPasswordBox.Password;


            Login(email, pass);
        }

        
        private void text_KeyDown(object sender, Windows.UI.Xaml.Input.KeyRoutedEventArgs e)
        {
            if (e.Key == Windows.System.VirtualKey.Enter)
            {
                // A held Enter key repeats KeyDown with RepeatCount above zero, so only the first
                // press submits. The null sender and args are safe because the click handler reads
                // neither.
                if (e.KeyStatus.RepeatCount == 0)
                {
                    loginButton_Click(null, null);
                }
            }
        }

        private void textTwt_KeyDown(object sender, Windows.UI.Xaml.Input.KeyRoutedEventArgs e)
        {
            if (e.Key == Windows.System.VirtualKey.Enter)
            {
                if (e.KeyStatus.RepeatCount == 0)
                {
                    twtLoginButton_Click(null, null);
                }
            }
        }
    }
}
