/*
 * Backs a profile page that shows a user's vines, with follow, settings, avatar and
 * follower/following actions. Two dependency properties push padding and profile-header visibility
 * into the inner list once its visual tree is loaded. The constructor waits for a ProfileModel
 * DataContext, then hooks its load-error event and shows a message when the user has no posts.
 * Handlers read the ProfileModel from DataContext on each call rather than caching it, and avatar
 * actions set IsAvatarUploading around their server work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Navigation;
using Windows.Storage;
using Windows.Storage.Pickers;
using Calsania.WinRT.Helpers;
using Calsania.WinRT.API.Models;
using Calsania.WinRT.ViewModels;

// The User Control item template is documented at http://go.microsoft.com/fwlink/?LinkId=234236

namespace Calsania.WinRT.UserControls
{
    public partial class UserVineCollectionViewer : VineCollectionViewer
    {
        /// <summary>
        /// Default is zero padding; any change runs listPaddingCallback, which updates both the
        /// list padding and the vertical scrollbar margin.
        /// </summary>
        public static readonly DependencyProperty ListPaddingProperty =
            DependencyProperty.Register("ListPadding", typeof(Thickness), typeof(UserVineCollectionViewer), 
                new PropertyMetadata(new Thickness(0), listPaddingCallback));
        /// <summary>
        /// Chooses which ProfileModel collection VineViewer_VineDeleted removes a deleted record
        /// from.
        /// </summary>
        private bool isUserTimeline = true;

        public UserVineCollectionViewer()
        {
            this.InitializeComponent();
            
            // Runs the tab setup without an event, so the error hook and the "no posts" check
            // happen as soon as a ProfileModel with a User arrives.
            postTab_Tapped(null, null);
            
        }

        public Thickness ListPadding
        {
            get { return (Thickness)this.GetValue(ListPaddingProperty); }
            set { this.SetValue(ListPaddingProperty, value); }
        }

        private static void listPaddingCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UserVineCollectionViewer vineCollView = d as UserVineCollectionViewer;

            var vineTimelineList = vineCollView.TheListView;
            // The padding is copied to ListViewPadding at once, while the scrollbar margin needs
            // the template's visual tree and may have to wait for Loaded.
            vineCollView.ListViewPadding = (Thickness)e.NewValue;
            // The handler is declared before it is assigned so the lambda can refer to itself and
            // unsubscribe, making it run at most once per property change.
            RoutedEventHandler setScrollBarMargin = null;
            setScrollBarMargin = (sender1, e1) =>
            {
                vineTimelineList.Loaded -= setScrollBarMargin;
                //fix the ListView scrollbar margins
                var scrollViewer = vineTimelineList.GetVisualDescendents<ScrollViewer>(true).First();
                // Only the vertical bar gets the margin, so it lines up with the padded content.
                var scrollBar = scrollViewer.GetVisualDescendents<ScrollBar>(true).First(p => p.Orientation == Orientation.Vertical);
                scrollBar.Margin = (Thickness)e.NewValue;
            };
            // If the list is already loaded, Loaded will not fire again, so the margin is applied
            // directly.
            if (vineTimelineList.IsLoaded)
                setScrollBarMargin(null, null);
            else
                vineTimelineList.Loaded += setScrollBarMargin;
        }

        public bool IsProfileInfoVisible
        {
            get { return (bool)this.GetValue(IsProfileInfoVisibleProperty); }
            set { this.SetValue(IsProfileInfoVisibleProperty, value); }
        }

        public static readonly DependencyProperty IsProfileInfoVisibleProperty =
            DependencyProperty.Register("IsProfileInfoVisible", typeof(bool), typeof(UserVineCollectionViewer),
                new PropertyMetadata(false, profileVisibleCallback));

        private static void profileVisibleCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UserVineCollectionViewer vineCollView = d as UserVineCollectionViewer;
            var vineTimelineList = vineCollView.TheListView;

            //if the ProfileInfoGrid is not there yet, set up a trigger to hide it after load
            if (vineTimelineList.GetVisualDescendents<Grid>().Count(p => p.Name == "ProfileInfoGrid") == 0)
            {
                vineTimelineList.Loaded += (sender1, e1) =>
                {
                    HideInfoGrid(vineTimelineList, (bool)e.NewValue);
                };
            }
            else
                HideInfoGrid(vineTimelineList, (bool)e.NewValue);
        }

        private static void HideInfoGrid(FrameworkElement root, bool visibility)
        {
            var profileInfoGrid = root.GetVisualDescendents<Grid>().First(p => p.Name == "ProfileInfoGrid");
            // Opacity is used instead of Visibility, so the grid keeps its layout space when
            // hidden.
            profileInfoGrid.Opacity = visibility ? 1 : 0;
        }

        private async void followButton_Click(object sender, RoutedEventArgs e)
        {
            var viewModel = this.DataContext as ProfileModel;

            //switch text and follow state immediately
            viewModel.User.following = !viewModel.User.following;
            viewModel.User.repostsEnabled = viewModel.User.following;

            try
            {
                //toggle the state on the server
                await App.vineClient.FollowUser(viewModel.User.userId, !viewModel.User.following);
            }
            catch
            {
                //if something went wrong, revert the change locally
                viewModel.User.following = !viewModel.User.following;
                viewModel.User.repostsEnabled = viewModel.User.following;
            }


        }

        private void settingsButton_Click(object sender, RoutedEventArgs e)
        {
            // Playback is paused before the settings flyout opens over the page.
            MediaHelper.PauseAll(this);
            var viewModel = this.DataContext as ProfileModel;
            
            var flyout = new UserSettingsFlyout(viewModel.User);
            flyout.Show();
        }

        private void avatarButton_Click(object sender, RoutedEventArgs e)
        {
            //show avatar pic source choice.
            var viewModel = this.DataContext as ProfileModel;

            var flyout = new MenuFlyout();
            var changeAvatarOption = new MenuFlyoutItem() { Text = "Choose existing photo" };
            changeAvatarOption.Click += (sender1, e1) =>
            {
                EditAvatar(true);
            };

            var newAvatarOption = new MenuFlyoutItem() { Text = "Take new photo" };
            newAvatarOption.Click += (sender1, e1) =>
            {
                EditAvatar(false);
            };



            // The remove option is created every time but is added to the menu only when the
            // avatar is not a default one.
            var removeAvatarOption = new MenuFlyoutItem() { Text = "Remove photo", Foreground = new SolidColorBrush(Colors.Red) };
            removeAvatarOption.Click += async (sender1, e1) =>
            {
                viewModel.IsAvatarUploading = true;
                try
                {
                    await App.vineClient.UpdateUserProfile(avatarUrl: "");
                    // The local URL is set to "default" only after the server call succeeds, which
                    // also keeps the remove option out of the next menu (see the check below).
                    viewModel.User.avatarUrl = "default";
                }
                catch
                {
                    MessageBox.Show("Failed to remove avatar photo.");
                }
                // Runs after both success and failure, so the uploading state is always cleared.
                viewModel.IsAvatarUploading = false;
            };



            flyout.Items.Add(changeAvatarOption);
            flyout.Items.Add(newAvatarOption);

            if (!viewModel.User.avatarUrl.Contains("default"))
            {
                flyout.Items.Add(removeAvatarOption);
            }

            flyout.ShowAt(sender as FrameworkElement);

        }

        /// <summary>
        /// true opens the image picker, false opens the camera; the returned URL becomes the
        /// avatar.
        /// </summary>
        async void EditAvatar(bool existing = false)
        {
            var viewModel = this.DataContext as ProfileModel;
            viewModel.IsAvatarUploading = true;

            string newUrl = "";
            if (existing == true)
                newUrl = await App.vineClient.SelectImageFromPicker();
            else
                newUrl = await App.vineClient.SelectImageFromCamera();

            try
            {
                // A null or empty result, such as a cancelled pick, leaves the current avatar
                // unchanged.
                if (!string.IsNullOrEmpty(newUrl))
                {
                    
                    viewModel.User.avatarUrl = newUrl;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Opps, there was a problem updating your avatar photo.");
            }
            finally
            {
                // Clears the uploading state whether or not the assignment succeeded.
                viewModel.IsAvatarUploading = false;
            }
        }

        private async void postTab_Tapped(object sender, TappedRoutedEventArgs e)
        {
            var viewModel = this.DataContext as ProfileModel;

            // Polls every 500 ms until the DataContext is a ProfileModel with a loaded User,
            // because the constructor calls this before binding has set it.
            while (viewModel == null || viewModel.User == null)
            {
                await Task.Delay(500);
                viewModel = this.DataContext as ProfileModel;
            }

            //show a "no posts" message if the user has no posts.
            viewModel.ErrorLoading -= viewModel_ErrorLoading;
            // Removing the handler before adding it keeps exactly one subscription no matter how
            // often the tab is tapped.
            viewModel.ErrorLoading += viewModel_ErrorLoading;

            if (viewModel.User.postCount == 0)
                showError((viewModel.User.IsMe ? "You haven't" : (viewModel.User.username + " hasn't")) + " posted anything yet");

        }

        private void viewModel_ErrorLoading(object sender, EventArgs e)
        {
            showError("Couldn't load posts");
        }

        private void showError(string msg)
        {
            // Searches the whole visual tree for the templated "errorView" element and its
            // "errorMsg" text block, then shows the message in it.
            var visualTree = this.GetVisualDescendents();
            var errorView = visualTree.FirstOrDefault(p => p.Name == "errorView");
            var errorMsg = errorView.FindVisualChild("errorMsg") as TextBlock;
            errorView.Visibility = Visibility.Visible;
            errorMsg.Text = msg;
        }

        private void followersText_Tapped(object sender, TappedRoutedEventArgs e)
        {
            var viewModel = this.DataContext as ProfileModel;
            // Both follower links pass the profile's userId to ProtocolNavigationHelper to open
            // the matching list.
            ProtocolNavigationHelper.OpenFollowers(viewModel.User.userId);
        }

        private void followingText_Tapped(object sender, TappedRoutedEventArgs e)
        {
            var viewModel = this.DataContext as ProfileModel;
            ProtocolNavigationHelper.OpenFollowing(viewModel.User.userId);
        }

        private void VineViewer_VineDeleted(object sender, EventArgs e)
        {
            var viewModel = this.DataContext as ProfileModel;

            if (isUserTimeline)
            {
                // The record raising the event is removed from whichever timeline isUserTimeline
                // selects.
                viewModel.VineUserTimeline.Remove(sender as VineRecord);
            }
            else
            {
                viewModel.VineLikedTimeline.Remove(sender as VineRecord);
            }
        }
    }
}
