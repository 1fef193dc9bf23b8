using Calsania.WinRT.Common;
using Calsania.WinRT.Helpers;
using System;
using System.Linq;
using Windows.ApplicationModel.Resources;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;
using LinqToTwitter;
using Calsania.WinRT.API;
using Calsania.WinRT.UserControls;
using Calsania.WinRT.Views;

namespace Calsania.WinRT
{
    /// <summary>
    /// A basic page that provides characteristics common to most applications.
    /// </summary>
    public sealed partial class MainPage : Page
    {
        private NavigationHelper navigationHelper;
        private ObservableDictionary defaultViewModel = new ObservableDictionary();
        private bool isOverlayOpened = false;
        /// <summary>
        /// This can be changed to a strongly typed view model.
        /// </summary>
        public ObservableDictionary DefaultViewModel
        {
            get { return this.defaultViewModel; }
        }

        /// <summary>
        /// NavigationHelper is used on each page to aid in navigation and 
        /// process lifetime management
        /// </summary>
        public NavigationHelper NavigationHelper
        {
            get { return this.navigationHelper; }
        }

        public MainPage()
        {
            this.InitializeComponent();

            // LoadState and SaveState are wired here before any navigation reaches the page.
            this.navigationHelper = new NavigationHelper(this);
            this.navigationHelper.LoadState += navigationHelper_LoadState;
            this.navigationHelper.SaveState += navigationHelper_SaveState;

            //add the handler to show the UI Block grid
            HelperEvents.FlyoutOpened += HelperEvents_FlyoutOpened;
            //add the handler to hide the UI Block grid
            HelperEvents.NoMoreFlyout += HelperEvents_NoMoreFlyout;
        }

        /// <summary>
        /// Shows the block grid while any flyout is open. It is hidden again only when the shared
        /// open count reaches zero.
        /// </summary>
        private void HelperEvents_FlyoutOpened(object sender, EventArgs e)
        {
            //make sure we only make it visible when the last flyout is not the login flyout
            if (!isOverlayOpened)
                uiBlockGrid.Visibility = Visibility.Visible;
        }

        private void HelperEvents_NoMoreFlyout(object sender, EventArgs e)
        {
            // Runs only once HelperEvents' count of open flyouts has dropped to zero.
            uiBlockGrid.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Populates the page with content passed during navigation. Any saved state is also
        /// provided when recreating a page from a prior session.
        /// </summary>
        /// <param name="sender">
        /// The source of the event; typically <see cref="NavigationHelper"/>
        /// </param>
        /// <param name="e">Event data that provides both the navigation parameter passed to
        /// <see cref="Frame.Navigate(Type, Object)"/> when this page was initially requested and
        /// a dictionary of state preserved by this page during an earlier
        /// session.  The state will be null the first time a page is visited.</param>
        private void navigationHelper_LoadState(object sender, LoadStateEventArgs e)
        {
        }

        /// <summary>
        /// Preserves state associated with this page in case the application is suspended or the
        /// page is discarded from the navigation cache.  Values must conform to the serialization
        /// requirements of <see cref="SuspensionManager.SessionState"/>.
        /// </summary>
        /// <param name="sender">The source of the event; typically <see cref="NavigationHelper"/></param>
        /// <param name="e">Event data that provides an empty dictionary to be populated with
        /// serializable state.</param>
        private void navigationHelper_SaveState(object sender, SaveStateEventArgs e)
        {
        }

        #region NavigationHelper registration

        /// <summary>
        /// The methods provided in this section are simply used to allow
        /// NavigationHelper to respond to the page's navigation methods.
        /// <para>
        /// Page specific logic should be placed in event handlers for the  
        /// <see cref="NavigationHelper.LoadState"/>
        /// and <see cref="NavigationHelper.SaveState"/>.
        /// The navigation parameter is available in the LoadState method 
        /// in addition to page state preserved during an earlier session.
        /// </para>
        /// </summary>
        /// <param name="e">Provides data for navigation methods and event
        /// handlers that cannot cancel the navigation request.</param>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // NavigationHelper relies on this call to raise LoadState.
            navigationHelper.OnNavigatedTo(e);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            navigationHelper.OnNavigatedFrom(e);
            // HelperEvents is static and keeps its handlers alive. Removing them here stops a page
            // that has been left from being held and still changing uiBlockGrid.
            HelperEvents.FlyoutOpened -= HelperEvents_FlyoutOpened;
            HelperEvents.NoMoreFlyout -= HelperEvents_NoMoreFlyout;
        }

        #endregion

        /// <summary>
        /// Twitter login. The email button passes false instead.
        /// </summary>
        private void twitterButton_Click(object sender, RoutedEventArgs e)
        {
            ShowLogin(true);
        }

        private async void signUpButton_Click(object sender, RoutedEventArgs e)
        {
            // Continues only when the sign-up flyout reports success. Otherwise the user stays on
            // this page.
            if (await SignUpFlyout.GetSignUp())
            {
                Continue();
            }
        }

        private void emailButton_Click(object sender, RoutedEventArgs e)
        {
            ShowLogin(false);
        }

        /// <summary>
        /// async void, so every failure must be handled here: no caller can await it.
        /// </summary>
        private async void ShowLogin(bool useTwitter = false)
        {
            try
            {
                // True means the login succeeded. False leaves the page as it is.
                if (await App.vineClient.ShowLogin(useTwitter))
                {
                    Continue();
                }
            }
            catch (Exception ex)
            {
                string header = "Opps, problem logging in to Twitter";
                string information;
                // Matches on the message text, ignoring case. Any other message is treated as a
                // Vine failure and shown as it is.
                if (ex.Message.ToLower().Contains("unauthorized"))
                    information = "That username or password is incorrect.";
                else if (ex.Message.ToLower().Contains("service unavailable"))
                    information = "Too many people using twitter right now. Try again later.";
                else
                {
                    header = "Opps, problem logging in to Vine.";
                    information = ex.Message;
                }
                MessageBox.Show(information, header);
            }
        }

        /// <summary>
        /// Runs after a successful login or sign-up. Navigation to StartPage happens even when the
        /// follow step fails.
        /// </summary>
        private async void Continue()
        {
            // Any failure in the lookup, prompt or follow is swallowed, so the flyouts always
            // close and navigation always runs.
            try
            {
                // The profile is read first so the prompt is skipped when it is the user's own
                // profile or already followed.
                var me = await App.vineClient.GetUserProfile("965494344788459520");
                //check if we need to follow the dev
                if (!me.following && !me.IsMe && (await MessageBox.ShowAsync("Follow the dev on Vine?", "Stay in touch?", MessageBoxButton.YesNo) == MessageBoxResult.Yes))
                {
                    // The same id as in the lookup above, passed as a number.
                    await App.vineClient.FollowUser(965494344788459520, false);
                    //fuck yeah analytics
                    GoogleAnalytics.EasyTracker.GetTracker().SendEvent("User", "Follow", "Admin", 0);
                }
            }
            catch
            {
                //dev couldn't be found? lets move on
            }
            //close the login window
            HelperEvents.CloseAllFlyouts();
            //go onward and upward
            this.Frame.Navigate(typeof(StartPage));           
        }
    }
}
